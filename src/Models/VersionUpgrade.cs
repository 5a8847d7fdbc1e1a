/*
 * Upgrade record from downloaded JSON: version, release date, days allowed to apply it, and
 * download location.
 */
using System;

namespace Nimbus.Core.Models
{
    public class VersionUpgrade
    {
        public DateTime lastUpdated { get; set; }
        public string version { get; set; }
        public int applyWithinDays { get; set; }
        public string downloadPath { get; set; }
    }
}
