/*
 * Works out whether the product runs under an activated key or a trial, and keeps that result for
 * the life of the object. The constructor calls GetLicenseInfo, which reads the saved key from the
 * shared store under the product name and tries to activate it. Without a working key it falls
 * back to a trial start time, stored next to a cipher hash so that edits to it can be detected.
 * That call also sets licenseKey and expiryDate, which the constructor passes to either an update
 * checker or a trial record. The remaining methods read parts of the dash-separated key left in
 * licenseKey.
 */
using System;
using System.Windows.Forms;
using App.Config;
using App.Models;
using App.Users;
using CipherWrappers;
using SoftwareActivation;
using SoftwareUpdate;

namespace App.Interop
{
    public sealed partial class LicenseManager
    {
        private TrialRecord trialRecord;

        private UpdateChecker2 updateChecker;

        /// <summary>
        /// Empty means no key: activation failure resets it to empty, and every key reader below
        /// checks for that first.
        /// </summary>
        internal string licenseKey;

        /// <summary>
        /// Starts at ten years from construction; only the trial path in GetLicenseInfo replaces
        /// it.
        /// </summary>
        internal DateTime expiryDate;

        /// <summary>
        /// Set by the first GetLicenseInfo call; later calls return it without reading the store,
        /// so licenseKey and expiryDate are worked out once.
        /// </summary>
        private ModelBase cachedInfo;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal LicenseManager()
        {
            // Both fields must be set before GetLicenseInfo runs, because it may overwrite them.
            licenseKey = "";
            expiryDate = DateTime.Now.AddYears(10);
            // Position 1 marks an activated key; any other value is handled as a trial.
            if (GetLicenseInfo().Position != 1)
            {
                trialRecord = new TrialRecord(expiryDate);
            }
            else
            {
                updateChecker = new UpdateChecker2(licenseKey);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SaveKey(string key)
        {
            var store = Bootstrapper.SharedState;
            // Only writes the store; a result already cached in this instance is not refreshed.
            store.SetString(Application.ProductName, "_Sn", key);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModelBase GetLicenseInfo()
        {
            if (cachedInfo != null)
            {
                return cachedInfo;
            }

            var store = Bootstrapper.SharedState;
            var info = new ModelBase();
            licenseKey = (string)store.GetString(Application.ProductName, "_Sn");

            // Level is the trial length in days; zero means an open-ended trial, handled below as
            // ten years.
            if (FeatureFlags.Level == 0)
            {
                info.Label = "试用版.";
            }
            else
            {
                info.Label = FeatureFlags.Level + "天试用版";
            }

            if (licenseKey != "")
            {
                // A key that fails activation is erased from memory and from the store, so the
                // trial path below runs instead.
                var activation = new LicenseActivator(licenseKey).Activate();
                if (activation.Position != 1)
                {
                    licenseKey = "";
                    store.SetString(Application.ProductName, "_Sn", "");
                }
                else
                {
                    info.Position = 1;
                    info.Label = activation.Label;
                }
            }

            int trialState = 0;
            if (licenseKey == "")
            {
                var storedHash = (string)store.GetString(Application.ProductName, "_SnPvc");
                var storedStart = (string)store.GetString(Application.ProductName, "_SnPvd");

                // No hash yet means a first run (state 1); a hash that doesn't match the stored
                // start text, or a start in the future, counts as tampering (state -1).
                if (storedHash == "")
                {
                    trialState = 1;
                }
                else if (CipherFacade.CipherDefault(storedStart) != storedHash)
                {
                    trialState = -1;
                }
                else
                {
                    var recordedStart = Convert.ToDateTime(storedStart);
                    if (recordedStart > DateTime.Now)
                    {
                        trialState = -1;
                    }
                    else if (FeatureFlags.Level == 0)
                    {
                        expiryDate = recordedStart.AddYears(10);
                    }
                    else
                    {
                        // Example: Level 30 with a start recorded 10 days ago gives an expiry 20
                        // days ahead, which is added to the label.
                        expiryDate = recordedStart.AddDays(FeatureFlags.Level);
                        if (expiryDate > DateTime.Now)
                        {
                            info.Label = info.Label + ".到期时间" + expiryDate.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            info.Label += ".已过期";
                        }
                    }
                }

                if (trialState == 1 || trialState == -1)
                {
                    var trialStart = DateTime.Now;
                    if (trialState == -1)
                    {
                        // On tampering the new start is moved back by Level days plus three
                        // minutes, so with Level 30 the expiry falls three minutes before now.
                        trialStart = trialStart.AddDays(-FeatureFlags.Level).AddMinutes(-3d);
                    }

                    // The start text and its hash are saved together, and the check above
                    // recomputes the hash from this text on the next run.
                    var startText = trialStart.ToString("yyyy-MM-dd HH:mm");
                    var startHash = CipherFacade.CipherDefault(startText);
                    store.SetString(Application.ProductName, "_SnPvc", startHash);
                    store.SetString(Application.ProductName, "_SnPvd", startText);

                    if (FeatureFlags.Level == 0)
                    {
                        expiryDate = trialStart.AddYears(10);
                        info.Label = info.Label ?? "";
                    }
                    else
                    {
                        expiryDate = trialStart.AddDays(FeatureFlags.Level);
                        info.Label = info.Label + ".到期时间" + expiryDate.ToString("yyyy-MM-dd");
                    }
                }
            }

            cachedInfo = info;
            return info;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int ReadKeyDays()
        {
            int days = 0;
            if (licenseKey == "")
            {
                return days;
            }

            // A key must have exactly ten dash-separated parts; any other shape gives zero days.
            var parts = licenseKey.Split('-');
            var segment = "";
            if (parts.Length == 10)
            {
                segment = parts[5];
            }

            if (segment != "")
            {
                // Convert.ToInt32 throws FormatException when the segment isn't numeric.
                days = Convert.ToInt32(segment);
            }
            return days;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string ReadKeySegment()
        {
            var segment = "";
            if (licenseKey == "")
            {
                return segment;
            }

            var parts = licenseKey.Split('-');
            // Gives part index 3, or empty when there is no key or the part count isn't ten.
            if (parts.Length == 10)
            {
                segment = parts[3];
            }
            return segment;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool MatchesKeyList(string value)
        {
            bool matched = false;
            if (licenseKey == "")
            {
                // With no key there is no restriction, so every value matches.
                return true;
            }

            var parts = licenseKey.Split('-');
            var list = "";
            if (parts.Length == 10)
            {
                // Part 5 is URL-unescaped and read as a comma list. For example, A%2Cb becomes
                // A,b, and value B then matches because both sides are upper-cased.
                list = Uri.UnescapeDataString(parts[5]);
            }

            if (list == "")
            {
                return true;
            }

            // Empty entries are dropped, so a list made only of commas has no entries and nothing
            // matches.
            var entries = list.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int index = 0; index < entries.Length; index++)
            {
                if (value.ToUpper() == entries[index].ToUpper())
                {
                    matched = true;
                    break;
                }
            }
            return matched;
        }
    }
}
