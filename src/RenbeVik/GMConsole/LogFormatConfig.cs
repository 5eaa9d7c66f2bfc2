/*
 * Serializable display toggles for log lines; the format property turns them into LogFormat flags,
 * and the class copies and compares them field by field.
 */
using System;
using Framework;

namespace RenbeVik.GMConsole
{
    [Serializable]
    public class LogFormatConfig : IEquatable<LogFormatConfig>
    {
        public bool datetime;
        public string dateTimeFormat = "dd/MM/yy HH:mm";
        public bool sender = true;
        public bool type;

        public LogFormatConfig()
        {
        }

        /// <summary>
        /// Copies all four fields; a null argument throws.
        /// </summary>
        public LogFormatConfig(LogFormatConfig format)
        {
            this.sender = format.sender;
            this.datetime = format.datetime;
            this.dateTimeFormat = format.dateTimeFormat;
            this.type = format.type;
        }

        /// <summary>
        /// Equal only when all four fields match; dateTimeFormat is compared by ordinal string
        /// equality, and a null other throws.
        /// </summary>
        public bool Equals(LogFormatConfig other)
        {
            if (this.sender != other.sender)
            {
                return false;
            }

            if (this.datetime != other.datetime)
            {
                return false;
            }

            if (this.dateTimeFormat != other.dateTimeFormat)
            {
                return false;
            }

            if (this.type != other.type)
            {
                return false;
            }

            return true;
        }

        public LogFormat format
        {
            get
            {
                // Starts from Raw and ORs in one flag per enabled toggle, so sender and datetime
                // on with type off give Raw | Sender | DateTime.
                var temp = LogFormat.Raw;
                if (this.sender)
                {
                    temp |= LogFormat.Sender;
                }

                if (this.datetime)
                {
                    temp |= LogFormat.DateTime;
                }

                if (this.type)
                {
                    temp |= LogFormat.Type;
                }

                return temp;
            }
        }
    }
}
