/*
 * Static helpers for formatting names, ages, lengths of stay, dates and delimited strings, plus
 * data helpers. Each data helper opens its own unit of work through ReportsContainerProvider, so
 * it needs the kernel set by ReportsModule and a current HTTP request. The ClientDateModels
 * pickers set the request context, then return fixed month and type lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Util;
using Brinotec.Infrastructure.Core;
using InterSystems.Data.CacheClient;
using Ninject;

namespace Brinotec.Modules.Adt.Reports
{
    public static class UserFunctions
    {
        /// <summary>
        /// The userId argument is not read. The user comes from the unit of work built from the
        /// request's cookie, and the session is opened before UserName is read. An empty string
        /// form of UserName gives String.Empty.
        /// </summary>
        public static string LoggedInUserName(string userId)
        {
            using (var repo = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                repo.StartSession();
                return (!string.IsNullOrEmpty(repo.UserName.ToString())) ? repo.UserName.Value : String.Empty;
            }
        }

        /// <summary>
        /// Uses a fresh unit of work for each call, disposed when the call returns.
        /// </summary>
        public static string FacilityName(string facilityId)
        {
            using (var repo = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                return repo.LoadFacilityName(facilityId);
            }
        }

        public static DateTime ConvertToDate(string cacheDate)
        {
            return cacheDate.FromInternal();
        }

        /// <summary>
        /// Needs exactly one comma, so "SMITH,JOHN" gives "JS". No comma or two commas give "". An
        /// empty part, as in "SMITH,", makes Substring throw.
        /// </summary>
        public static string GetNameInitials(string name)
        {
            if (name == null) return "";
            string[] nameSplit = Regex.Split(name, ",");
            return nameSplit.Length < 2 || nameSplit.Length >= 3 ? "" : nameSplit[1].Substring(0, 1) + nameSplit[0].Substring(0, 1);
        }

        /// <summary>
        /// The year difference is reduced by one while this year's birthday is still ahead. For
        /// someone born in June and checked in March of the 24th year after, age starts at 24 and
        /// the result is "23y".
        /// </summary>
        public static string GetAge(DateTime dob)
        {
            var age = DateTime.Today.Year - dob.Year;
            if (DateTime.Now <= dob.AddYears(age))
            {
                age--;
            }
            return string.Format("{0}y", age);
        }

        /// <summary>
        /// A null dob turns into an empty string through Convert.ToString, so it returns "".
        /// </summary>
        public static string GetAgeInYearOrDays(DateTime? dob)
        {
            if (!string.IsNullOrEmpty(Convert.ToString(dob)))
            {
                // A birth date in the current calendar year gives a day count. Today is midnight,
                // so a date-only dob gives whole days, such as "45 DYS".
                if ((DateTime.Today.Year - dob.Value.Year) < 1)
                {
                    return string.Format("{0} DYS", (DateTime.Today - dob.Value).TotalDays);
                }
                var age = DateTime.Today.Year - dob.Value.Year;
                if (DateTime.Now <= dob.Value.AddYears(age))
                {
                    age--;
                }
                // An age equal to Today.Year - 1 comes from a birth year of 1, as in
                // DateTime.MinValue, and gives an empty string.
                return age != DateTime.Today.Year - 1 ? string.Format("{0} YRS", age) : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same rules as GetAgeInYearOrDays, but the birth date is parsed from text with the
        /// current culture. Text that can't be parsed throws FormatException.
        /// </summary>
        public static string AgeInYearOrDays(string Age)
        {
            if (!string.IsNullOrEmpty(Age))
            {
                DateTime dt = Convert.ToDateTime(Age);
                if ((DateTime.Today.Year - dt.Year) < 1)
                {
                    return string.Format("{0} DYS", (DateTime.Today - dt).TotalDays);
                }
                var age = DateTime.Today.Year - dt.Year;
                if (DateTime.Now <= dt.AddYears(age))
                {
                    age--;
                }
                return age != DateTime.Today.Year - 1 ? string.Format("{0} YRS", age) : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Length of stay in days from the admit date to today. Any time of day on the admit date
        /// is dropped first, so an admission yesterday gives "1".
        /// </summary>
        public static string GetLos(DateTime? los)
        {
            if (los != null)
            {
                var admitDate = Convert.ToDateTime(los).Date;
                return string.Format("{0}", Convert.ToInt32((DateTime.Today - admitDate).TotalDays).ToString());
            }
            return "";
        }

        /// <summary>
        /// Same as the DateTime? overload, after parsing the text with the current culture. Null or
        /// empty gives "".
        /// </summary>
        public static string GetLos(string los)
        {
            if (!string.IsNullOrEmpty(los))
            {
                var admitDate = Convert.ToDateTime(los).Date;
                return string.Format("{0}", Convert.ToInt32((DateTime.Today - admitDate).TotalDays).ToString());
            }
            return "";
        }

        /// <summary>
        /// Splits on '~'. Piece 0 is returned as is. Any other piece loses its first three
        /// characters, for example "AB:12" becomes "12", and a piece of exactly three characters
        /// gives "0". A shorter piece, or an index past the end, throws.
        /// </summary>
        public static string GetCustomPiece(string str, int piece)
        {
            if (!string.IsNullOrEmpty(str))
            {
                char[] delim = { '~' };
                string[] myArray = str.Split(delim);
                if (piece == 0)
                    return myArray[piece];
                else
                    if (myArray[piece].Substring(3, (myArray[piece].Length - 3)) == "")
                        return "0";
                    else
                        return myArray[piece].Substring(3, (myArray[piece].Length - 3));
            } return "";
        }

        /// <summary>
        /// Zero-based '^' piece, so GetPiece("A^B^C", 1) gives "B". An index past the last piece
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static string GetPiece(string str, int piece)
        {
            if (!string.IsNullOrEmpty(str))
            {
                char[] delim = { '^' };
                string[] myArray = str.Split(delim);
                return myArray[piece];
            }
            return "";
        }

        /// <summary>
        /// Subtracts to from from, so it is positive when from is later. Convert.ToInt32 rounds
        /// fractional days to the nearest whole number.
        /// </summary>
        public static string DaysBetweenMonths(DateTime from, DateTime to)
        {
            return string.Format("{0}", Convert.ToInt32((from - to).TotalDays).ToString());
        }

        /// <summary>
        /// The "/" in the format is replaced by the current culture's date separator.
        /// </summary>
        public static string DateFormat(DateTime dat)
        {
            return dat.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// Gives the abbreviated month name followed at once by the year, with no space between
        /// them.
        /// </summary>
        public static string DateCheck(DateTime dat)
        {
            if (dat.Year == 0 && dat.Month == 0)
                return "Total:";
            else
                return String.Format("{0:MMM}", dat) + dat.Year.ToString();
        }

        /// <summary>
        /// Returns the adapter unfilled, and the caller fills it. The single "?" placeholder takes
        /// facilityId. The query keeps wards whose CURRENTLY_OUTOFSERVICE is '0' and whose division
        /// belongs to that institution, ordered by ward name.
        /// </summary>
        public static IDataAdapter GetWardsByDivision(string facilityId)
        {
            using (var unitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                CacheConnection conn = unitOfWork.StartSession();
                var builder = new StringBuilder();
                builder.Append("select WL.ien ien, WL.name name, WL.division from BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD");
                builder.Append(" where WL.division=MCD.IEN and WL.CURRENTLY_OUTOFSERVICE='0' and MCD.INSTITUTION_FILE_POINTER = ? order by WL.Name");
                var adapter = new CacheDataAdapter(builder.ToString(), conn);
                adapter.SelectCommand.Parameters.Add(new CacheParameter("facilityId", facilityId));
                return adapter;
            }

        }

        /// <summary>
        /// Returns the same ward query and parameter as GetWardsByDivision, and the local table is
        /// not part of the result.
        /// </summary>
        public static IDataAdapter GetMonths(string facilityId)
        {
            DataTable dtMonths = new DataTable();
            dtMonths.Columns.Add("Months", typeof(int));
            dtMonths.Columns.Add("Patient", typeof(string));
            dtMonths.Columns.Add("Name", typeof(string));
            dtMonths.Rows.Add(25, "Indocin", "David");
            dtMonths.Rows.Add(50, "Enebrel", "Sam");
            using (var unitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                CacheConnection conn = unitOfWork.StartSession();
                var builder = new StringBuilder();
                builder.Append("select WL.ien ien, WL.name name, WL.division from BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD");
                builder.Append(" where WL.division=MCD.IEN and WL.CURRENTLY_OUTOFSERVICE='0' and MCD.INSTITUTION_FILE_POINTER = ? order by WL.Name");
                var adapter = new CacheDataAdapter(builder.ToString(), conn);
                adapter.SelectCommand.Parameters.Add(new CacheParameter("facilityId", facilityId));
                return adapter;
            }

        }

        /// <summary>
        /// Joins the values with commas and removes the trailing comma, so {1, "a"} gives "1,a". An
        /// empty array gives "", and null elements add nothing between their commas.
        /// </summary>
        public static string ArrayToString(object[] obj)
        {
            string ArrayString = "";
            foreach (var list in obj)
            {
                ArrayString = ArrayString + list + ",";
            }
            return string.IsNullOrEmpty(ArrayString) ? ArrayString : ArrayString.Remove(ArrayString.Length - 1, 1);
        }

        /// <summary>
        /// Like ArrayToString, but wraps each value in single quotes, so {1, "a"} gives "'1','a'".
        /// </summary>
        public static string ArrayToString1(object[] obj)
        {
            string ArrayString = "";
            foreach (var list in obj)
            {
                ArrayString = ArrayString + "'" + list + "',";
            }
            return ArrayString != "" ? ArrayString.Remove(ArrayString.Length - 1, 1) : ArrayString;
        }
    }

    /// <summary>
    /// Each picker first sets the request's RequestContext to the caller's server and facility. A
    /// non-numeric facilityId makes Int64.Parse throw before that.
    /// </summary>
    [System.ComponentModel.DataObject]
    public class ClientDateModels : List<DateModel>
    {

        /// <summary>
        /// Gives twelve entries, from the current month back through the eleven months before it.
        /// Each Value is today shifted by whole months, and MonthYear is the full month name and
        /// year in the current culture.
        /// </summary>
        public List<DateModel> GetDateClientModels(string serverId, string facilityId)
        {
            Int64 callerFacilityId = Int64.Parse(facilityId);
            var context = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            context.Initialize(serverId, facilityId);
            var items = new List<DateModel>();

            for (int i = 0; i > -12; i--)
            {
                items.Add(new DateModel
                {
                    MonthYear = DateTime.Today.AddMonths(i).ToString("MMMM") + " " + DateTime.Today.AddMonths(i).ToString("yyyy"),
                    Value = DateTime.Today.AddMonths(i)
                });
            }
            return items;
        }

        /// <summary>
        /// Gives two fixed report types, Diagnosis as 1 and Service as 2.
        /// </summary>
        public List<TypeModel> GetTypeClientModels(string serverId, string facilityId)
        {
            Int64 callerFacilityId = Int64.Parse(facilityId);
            var context = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            context.Initialize(serverId, facilityId);
            var items = new List<TypeModel>{
                    new TypeModel { Type = "Diagnosis", Value = 1 },
                    new TypeModel { Type = "Service", Value = 2 }
                };
            return items;
        }
    }

    /// <summary>
    /// One month choice: display text and the date it stands for.
    /// </summary>
    public class DateModel
    {
        public string MonthYear { get; set; }
        public DateTime Value { get; set; }
    }

    /// <summary>
    /// One report type choice: display text and its numeric code.
    /// </summary>
    public class TypeModel
    {
        public string Type { get; set; }
        public short Value { get; set; }
    }

}
