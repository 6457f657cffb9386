namespace Belvinia
{
    using System;

    /// <summary>
    ///  Provides an interface for working with a certain time interval. The interval is given as weeks, days, hours, minutes, and seconds needed to represent the interval (e.g. 1d4h represents 1 day and four hours)
    /// </summary>
    public class Interval
    {
        #region Constructor
        public Interval(uint weeks, uint days, uint hours, uint minutes, uint seconds)
        {
            this.weeks = weeks;
            this.days = days;
            this.hours = hours;
            this.minutes = minutes;
            this.seconds = seconds;
            // All-zero intervals are rejected after the fields are already assigned.
            var sum = weeks + days + hours + minutes + seconds;
            if (sum == 0){
                throw new ArgumentException("Empty interval");
            }
        }
        #endregion


        #region Properties
        /// <summary>
        ///  Amount of weeks of the time interval
        /// </summary>
        public uint Weeks { get { return weeks; } }

        /// <summary>
        /// Amount of days of the time interval
        /// </summary>
        public uint Days { get { return days; } }

        /// <summary>
        /// Amount of hours of the time interval
        /// </summary>
        public uint Hours { get { return hours; } }

        /// <summary>
        /// Amount of minutes of the time interval
        /// </summary>
        public uint Minutes { get { return minutes; } }

        /// <summary>
        /// Amount of seconds of the time interval
        /// </summary>
        public uint Seconds { get { return seconds; } }
        #endregion

        /// <summary>
        /// Returns a string containing the time interval
        /// </summary>
        /// <returns>string representation of the time interval</returns>
        public override string ToString()
        {
            // All five units are always printed. Example: 1 day 4 hours gives "0w1d4h0m0s", which
            // fromString parses back.
            return string.Format("{0}w{1}d{2}h{3}m{4}s"
                        , weeks, days, hours, minutes, seconds);
        }

        /// <summary>
        /// Factory method for Interval class
        /// </summary>
        /// <param name="s">string containing the time interval</param>
        /// <returns>corresponding instance of the class</returns>
        static public Interval fromString(string s)
        {
            // Units missing from the string stay 0.
            uint weeks = 0, days = 0, hours = 0, minutes = 0, seconds = 0;

            // Parse intervals
            if ( !ValidatorTools.StringArgumentIsNotNullOrEmpty(s, "s", null) )
                throw new ArgumentException("String is null or empty");

            uint value = 0;
            uint i = 0;
            // Each step reads a number followed by one unit letter. Example: "1d4h" gives days 1
            // and hours 4.
            while ( i < s.Length )
            {
                // Find the numeric value in the substring
                uint digitsNumber = readUint(s, i, out value);

                // A unit letter with no number before it, or any other non-digit, is rejected
                // here.
                if ( digitsNumber == 0 )
                    throw new ArgumentException("Invalid interval format. Problem occured near char: " + i);

                // Trailing digits without a unit letter, such as "5", are rejected.
                if ( i + digitsNumber >= s.Length )
                    throw new ArgumentException("Invalid interval format");

                // A repeated unit overwrites the earlier one: "1d2d" gives days 2.
                switch (s[(int)(i + digitsNumber)])
                {
                case 'w':
                        weeks = value;
                    break;
                case 'd':
                    days = value;
                    break;
                case 'h':
                    hours = value;
                    break;
                case 'm':
                    minutes = value;
                    break;
                case 's':
                    seconds = value;
                    break;
                default:
                    throw new ArgumentException("Invalid interval format");
                }

                // Skips past the digits and the unit letter.
                i += digitsNumber + 1;
            }
            
            var sum = weeks + days + hours + minutes + seconds;

            // Rejects strings such as "0d" whose units are all zero.
            if ( sum == 0 )
                throw new ArgumentException("Empty interval");

            return new Interval(weeks, days, hours, minutes, seconds);
        }

        /// <summary>
        /// Returns how many digit characters were read starting at startIndex. A return of 0 means
        /// no number was there.
        /// </summary>
        private static uint readUint(string s, uint startIndex, out uint value)
        {

            uint i = startIndex;
            for ( ; i < s.Length; ++i )
            {
                if ( !Char.IsDigit(s[(int)i]) )
                {
                    break;
                }
            }
            var charCount = i - startIndex;
            UInt32.TryParse(s.Substring((int)startIndex, (int)charCount), out value);
            return charCount;
        }

        #region Attributes
        uint weeks;
        uint days;
        uint hours;
        uint minutes;
        uint seconds;
        #endregion
    }
}
