/*
 * Formats a DateTime relative to now. Times within twelve hours show as seconds, minutes or hours
 * ago. Older times show as today, yesterday, or month/day, each with a time.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// <see cref="DateTime"/> 和当前时间比较后的显示值。
    /// </summary>
    public sealed class DateTimeToStringConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime time)
            {
                TimeSpan offset = DateTime.Now - time;
                // TotalDays below 0.5 means under twelve hours. A future time gives a negative
                // offset and lands in the seconds branch.
                if (offset.TotalDays < 0.5)
                {
                    if (offset.TotalHours < 1d)
                    {
                        if (offset.TotalMinutes < 1d)
                        {
                            return string.Format("{0} 秒前", offset.Seconds);
                        }
                        // Uses the Minutes component, so 90 seconds ago shows 1 分钟前.
                        return string.Format("{0} 分钟前", offset.Minutes);
                    }
                    return string.Format("{0} 小时前", offset.Hours);
                }
                string result;
                // Past twelve hours, the calendar-date difference decides. For example, at 09:00 a
                // time of 20:00 the day before is 13 hours back and shows 昨天 20:00.
                switch ((DateTime.Now.Date - time.Date).Days)
                {
                    case 0:
                        // The day count compares calendar dates, so 0 means the same calendar
                        // day. "HH" is a 24-hour clock.
                        result = time.ToString("今天 HH:mm", CultureInfo.InvariantCulture);
                        break;
                    case 1:
                        result = time.ToString("昨天 HH:mm", CultureInfo.InvariantCulture);
                        break;
                    default:
                        result = time.ToString("MM/dd HH:mm", CultureInfo.InvariantCulture);
                        break;
                }
                return result;
            }
            // Non-DateTime values, including null, show a dash.
            return "-";
        }
    }
}
