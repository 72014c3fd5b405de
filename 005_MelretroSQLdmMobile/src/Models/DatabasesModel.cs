/*
 * Database view models. DatabasesModel holds the database list, the paging and search state, the
 * selected database and its files, and splits the list by Type. DatabaseDetail and
 * DatabaseFileDetail hold one database's or one file's metrics, with string and image-name
 * properties derived on every read. DatabaseStatusDisplay turns a combined SqlDmDatabaseStatus
 * value into readable text and an ordering. None of the derived properties store their results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
    public class DatabasesModel : BaseServerModel
    {
        #region Properties

        public string SearchText { get; set; }
        
        public bool HasMore { get; set; }

        public int Page { get; set; }

        public bool IsSystem { get; set; }

        public int TotalDatabaseCount { get; set; }
        
        public AlertsModel AlertModel { get; set; }

        public List<DatabaseDetail> Databases { get; set; }

        public List<DatabaseFileDetail> DatabaseFiles { get; set; }

        /// <summary>
        /// Gets the list of user databases.
        /// </summary>
        public List<DatabaseDetail> UserDatabases
        {
            get
            {
                // Exact, case-sensitive match on "User"; a new list is built on every read, so a
                // view that reads it twice filters twice.
                return Databases.Where(
                    db => db.Type == "User").ToList();
            }
        }

        /// <summary>
        /// Gets the list of system databases.
        /// </summary>
        public List<DatabaseDetail> SystemDatabases
        {
            get
            {
                // Same as UserDatabases but for Type "System"; databases with any other Type
                // appear in neither list.
                return Databases.Where(
                    db => db.Type == "System").ToList();
            }
        }

        /// <summary>
        /// Gets or sets the selected database.
        /// </summary>
        public DatabaseDetail Database { get; set; }

        /// <summary>
        /// Gets or sets whether the specified database exists - in other words, if it's been deleted or not.
        /// </summary>
        public bool DatabaseExists { get; set; }

        #endregion
    }

    #region Database objects

    /// <summary>
    /// One database's metrics; missing figures stay null and show as empty strings or the unknown
    /// image in the derived properties.
    /// </summary>
    public class DatabaseDetail
    {
        #region Properties

        public int ID { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public int? Sessions { get; set; }

        public int? State { get; set; }

        public string Type { get; set; }

        public decimal? DataFileSize { get; set; }

        public float? DataFilePctUsed { get; set; }

        public decimal? LogFileSize { get; set; }

        public float? LogFilePctUsed { get; set; }

        public int? UserTables { get; set; }

        public DateTime? OldestOpenStart { get; set; }

        public DateTime? LastBackup { get; set; }

        public long? Transactions { get; set; }

        #endregion

        #region Prepared Properties

        public string DataFileSizeString
        {
            // Both size strings come from Utility.GetFileSizeString, which receives the nullable
            // value as is.
            get { return Utility.GetFileSizeString(this.DataFileSize); }
        }

        public string LogFileSizeString
        {
            get { return Utility.GetFileSizeString(this.LogFileSize); }

        }

        public string DataFilePctUsedString
        {
            get
            {
                // A missing value gives an empty string; otherwise the percent format multiplies
                // by 100, so 0.4567 becomes "45.67%" and 0.5 becomes "50%".
                if (!DataFilePctUsed.HasValue)
                    return "";
                return this.DataFilePctUsed.Value.ToString("#0.##%");
            }
        }

        public string LogFilePctUsedString
        {
            get
            {
                if (!LogFilePctUsed.HasValue)
                    return "";
                return this.LogFilePctUsed.Value.ToString("#0.##%");
            }
        }

        public string SimpleStatusCssClass
        {
            get
            {
                // Only the exact text "Normal" maps to dbstate_normal; any status containing
                // "Offline" maps to dbstate_offline, and everything else maps to dbstate_other.
                if (this.Status == "Normal")
                    return "dbstate_normal";
                if (this.Status.Contains("Offline"))
                    return "dbstate_offline";
                return "dbstate_other";
            }
        }

        public string StateImageName
        {
            get
            {
                // The unknown image name already carries its size, so it is returned unchanged;
                // other names get a size suffix, e.g. State 4 gives "StatusWarning16".
                string baseImageName = GetStateImageBase();
                if (baseImageName == "StatusUnknown16x16")
                    return baseImageName;
                return baseImageName + "16";
            }
        }

        public string StateImageNameLarge
        {
            get
            {
                // Same as StateImageName with a 32 suffix, e.g. State 8 gives "StatusCritical32",
                // while an unknown state still gives the 16x16 name.
                string baseImageName = GetStateImageBase();
                if (baseImageName == "StatusUnknown16x16")
                    return baseImageName;
                return baseImageName + "32";
            }
        }

        /// <summary>
        /// Maps State 0 or 1 to OK, 2 to information, 4 to warning and 8 to critical; a missing
        /// State or any other number, such as 3, gives the unknown name.
        /// </summary>
        private string GetStateImageBase()
        {
            if (!State.HasValue)
                return "StatusUnknown16x16";
            if (State.Value == 0 || State.Value == 1)
                return "StatusOK";
            if (State.Value == 2)
                return "StatusInformation";
            if (State.Value == 4)
                return "StatusWarning";
            if (State.Value == 8)
                return "StatusCritical";
            return "StatusUnknown16x16";
        }



        /// <summary>
        /// Uses the same State mapping as GetStateImageBase but returns the AlertStatus as an int,
        /// and both a missing State and unlisted values count as Normal rather than unknown.
        /// </summary>
        public int AssetAlertStatus
        {
            get
            {
                if (!State.HasValue)
                    return (int)AlertStatus.Normal;

                if (State.Value == 0 || State.Value == 1)
                    return (int)AlertStatus.Normal;
                if (State.Value == 2)
                    return (int)AlertStatus.Informational;
                if (State.Value == 4)
                    return (int)AlertStatus.Warning;
                if (State.Value == 8)
                    return (int)AlertStatus.Critical;
                return (int)AlertStatus.Normal;
            }
        }


        #endregion
    }

    /// <summary>
    /// One file of a database with its size figures, plus a tempdb space breakdown and
    /// version-store counters used to derive rates.
    /// </summary>
    public class DatabaseFileDetail
    {
        #region Public Properties

        public string FilegroupName { get; set; }

        public string LogicalFileName { get; set; }

        public bool? IsDataFile { get; set; }

        public string DriveName { get; set; }

        public string FilePath { get; set; }

        public string GrowthLabel { get; set; }

        public decimal? FreeSpaceOnDisk { get; set; }

        public decimal? CurrentSize { get; set; }

        public decimal? CurrentUsedSize { get; set; }

        public decimal? CurrentFreeSize { get; set; }

        public decimal? CurrentPotentialFreeSize { get; set; }

        public decimal? MaximumPotentialFileSize { get; set; }

        public float? PercentUsed { get; set; }

        /// <summary>
        /// Percent full = (current used size / current size)
        /// </summary>
        public float? PercentFull { get; set; }

        public float? PercentFreePotential { get; set; }

        public float? PercentFreeCurrent { get; set; }


        #endregion

        #region Tempdb-specific properties

        public decimal? ExpansionSpace { get; set; }

        public decimal? InternalObjectsSpace { get; set; }

        public decimal? MixedExtentsSpace { get; set; }

        public decimal? UnallocatedSpace { get; set; }

        public decimal? UserObjectsSpace { get; set; }

        public decimal? VersionStoreSpace { get; set; }

        public decimal? TempdbSize { get; set; }

        public decimal? VersionStoreCleanupKilobytes { get; set; }

        public decimal? VersionStoreGenerationKilobytes { get; set; }

        /// <summary>
        /// Time interval between successive data collections.
        /// </summary>
        public TimeSpan? TimeDelta { get; set; }

        /// <summary>
        /// Adds internal objects, user objects, mixed extents, version store and unallocated space,
        /// treating missing parts as 0; TempdbSize and ExpansionSpace are not included. For
        /// example, 10, null, 5, 2 and 3 sum to 20.
        /// </summary>
        public decimal TotalTempDbSize
        {
            get
            {
                decimal totalSize = 0;

                if (InternalObjectsSpace.HasValue)
                    totalSize += InternalObjectsSpace.Value;
                if (UserObjectsSpace.HasValue)
                    totalSize += UserObjectsSpace.Value;
                if (MixedExtentsSpace.HasValue)
                    totalSize += MixedExtentsSpace.Value;
                if (VersionStoreSpace.HasValue)
                    totalSize += VersionStoreSpace.Value;
                if (UnallocatedSpace.HasValue)
                    totalSize += UnallocatedSpace.Value;

                return totalSize;
            }
        }

        public string VersionStoreCleanupRateString
        {
            get { return GetRateString(VersionStoreCleanupKilobytes); }
        }

        public string VersionStoreGenerationRateString
        {
            get { return GetRateString(VersionStoreGenerationKilobytes); }
        }

        private string GetRateString(decimal? kb)
        {
            // Returns empty when either input is missing or when no time has passed, which also
            // avoids dividing by zero.
            if (TimeDelta == null || kb == null)
            {
                return String.Empty;
            }

            if (TimeDelta.Value.TotalSeconds == 0.0)
            {
                return String.Empty;
            }

            var seconds = (decimal)TimeDelta.Value.TotalSeconds;

            // Kilobytes divided by the interval's seconds; 600 KB over a two-minute TimeDelta
            // gives 5, shown as "5 KB/s" with up to five decimals.
            var rateKilobytesPerSecond = kb.Value/seconds;

            return
                String.Format("{0:######0.#####} KB/s", rateKilobytesPerSecond);
        }

        #endregion
    }

    public class DatabaseStatusDisplay : IComparable
    {
        /// <summary>
        /// Defaults to Undetermined; the constructor always replaces it.
        /// </summary>
        SqlDmDatabaseStatus databaseStatus = SqlDmDatabaseStatus.Undetermined;

        public DatabaseStatusDisplay(SqlDmDatabaseStatus databaseStatus)
        {
            this.databaseStatus = databaseStatus;
        }

        public SqlDmDatabaseStatus Status
        {
            get { return this.databaseStatus; }
            set { this.databaseStatus = value; }
        }

        public override string ToString()
        {
            List<SqlDmDatabaseStatus> statusList = new List<SqlDmDatabaseStatus>();
            // Collects every enum member whose bits are all present in the status; a member with
            // value 0 passes this test for any status.
            foreach (int val in Enum.GetValues(typeof(SqlDmDatabaseStatus)))
            {
                if ((val & (int)this.databaseStatus) == val)
                {
                    statusList.Add((SqlDmDatabaseStatus)val);
                }
            }

            return GetStringFromDBStatus(statusList);
        }

        public int CompareTo(object rhs)
        {
            // Reference equality, since the class defines no == operator; anything that is not a
            // DatabaseStatusDisplay, null included, sorts before this one.
            if (this == rhs)
                return 0;

            var rhsStatus = rhs as DatabaseStatusDisplay;

            if (rhsStatus == null)
                return 1;

            // Otherwise the ordering follows the underlying numeric values of the two statuses.
            if (rhsStatus.Status > databaseStatus)
                return -1;

            if (rhsStatus.Status < databaseStatus)
                return 1;

            return 0;
        }

        string GetStringFromDBStatus(List<SqlDmDatabaseStatus> statusList)
        {
            StringBuilder sb = new StringBuilder();

            if (statusList.Count > 0)
            {
                // A single match is shown on its own; with several matches the loop starts at
                // index 1, so the first, lowest-valued match from Enum.GetValues is left out and
                // the rest are joined with ", ".
                if (statusList.Count == 1)
                {
                    sb = sb.Append(GetEnumDescription(statusList[0]));
                }
                else
                {
                    for (int i = 1; i < statusList.Count; i++)
                    {
                        if (i > 1)
                            sb.Append(", ");

                        sb = sb.Append(GetEnumDescription(statusList[i]));
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the DescriptionAttribute text of the enum member when one is present, and
        /// ToString otherwise, including for objects that are not enums.
        /// </summary>
        string GetEnumDescription(Object o)
        {
            Type type = o.GetType();

            if (type.IsEnum)
            {
                System.Reflection.FieldInfo fi = type.GetField(
                    Enum.GetName(type, o));

                if (fi != null)
                {
                    object[] attrs = fi.GetCustomAttributes(
                        typeof(DescriptionAttribute), true);

                    if (attrs.Length > 0)
                    {
                        return ((DescriptionAttribute)attrs[0]).Description;
                    }
                }
            }

            return o.ToString();
        }
    }
    #endregion
}
