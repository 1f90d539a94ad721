/*
 * Unpacks MS-DOS date and time words into a DateTime. The date holds the day in bits 0-4, the
 * month in bits 5-8 and the years since 1980 in bits 9-15. The time holds seconds/2 in bits 0-4,
 * minutes in bits 5-10 and hours in bits 11-15. Out-of-range fields, such as month 0, make the
 * constructor throw.
 */
using System;

namespace Zennorio.ZipRecovery
{
    static class MsDosDateTime
    {
        internal static DateTime GetDateTime(ushort date, ushort time)
        {
            int day = (date & 0x1F);
            int month = (date & 0x01E0) >> 5;
            int year = ((date & 0xFE00) >> 9) + 1980;
            int seconds = (time & 0x001F);
            int minutes = (time & 0x07E0) >> 5;
            int hours = (time & 0xF800) >> 11;
            var result = new DateTime(year, month, day, hours, minutes, seconds * 2);
            return result;
        }
    }
}
