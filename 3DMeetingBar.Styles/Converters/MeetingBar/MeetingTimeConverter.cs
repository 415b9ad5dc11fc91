/*
 * Formats a meeting's start time and length in minutes, both supplied through a WPF multi-binding,
 * into display text. For example, a 90-minute meeting starting Tuesday 09:00 gives text like
 * "03/05 周二 09:00-10:30". The end time is the start plus the length. When the end falls on another
 * date, its own date and weekday are added. Missing inputs and any conversion failure return fixed
 * placeholder text instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace _3DMeetingBar.Styles.Converters.MeetingBar
{
    /// <summary>
    /// 会议开始结束时间转换器
    /// </summary>
    public class MeetingTimeConverter : IMultiValueConverter
    {
        /// <summary>
        /// 绑定为OneWay
        /// </summary>
        /// <param name="values">0：starttime  1:time</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string result;
            try
            {
                if (values[0] == null || values[1] == null) return "倒计时：转换中..";
                DateTime time = System.Convert.ToDateTime(values[0]);
                // Convert.ToInt16 requires the length to fit in a short, so larger or non-numeric
                // values throw and reach the catch below.
                int Lenth = System.Convert.ToInt16(values[1]);
                DateTime endTime = time.AddMinutes(Lenth);
                result = time.ToString("MM/dd") + " " + ToWeek(time.DayOfWeek) + " " + time.ToString("HH:mm") + "-";
                // Dates are compared as culture-formatted short date strings, so a 23:30 start
                // with 60 minutes ends on the next day and the end date is repeated.
                if(time.ToShortDateString()==endTime.ToShortDateString())
                {
                    result += endTime.ToString("HH:mm");
                }
                else
                {
                    result += $" {endTime.ToString("MM/dd")} {ToWeek(endTime.DayOfWeek)} {endTime.ToString("HH:mm")}";
                }
            }
            catch
            {
                return "倒计时：时间有误";
            }

            return result;
        }

        /// <summary>
        /// 不支持
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { DateTime.Now, DateTime.Now };

        }

        /// <summary>
        /// 将System.DayOfWeek转换为中文星期字符串
        /// </summary>
        public string ToWeek(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Sunday:
                    return "周日";
                case DayOfWeek.Monday:
                    return "周一";
                case DayOfWeek.Tuesday:
                    return "周二";
                case DayOfWeek.Wednesday:
                    return "周三";
                case DayOfWeek.Thursday:
                    return "周四";
                case DayOfWeek.Friday:
                    return "周五";
                case DayOfWeek.Saturday:
                    return "周六";
                // Only reached for values outside the seven named enum members.
                default:
                    return "";
            }
        }

    }


}
