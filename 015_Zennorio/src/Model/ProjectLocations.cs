/*
 * Holds up to three optional GPS positions for a project (battery box, Android device, user) and
 * picks one to show. From is the entry point: it returns null when all three are missing, while
 * the private constructor throws in that case. So every instance carries at least one position.
 */
using Zennorio.F3DModel;
using System;

namespace Zennorio.Model
{
    public class ProjectLocations
    {
        private readonly GpsCoordinate? userGps;

        private ProjectLocations(GpsCoordinate? batteryBoxGps, GpsCoordinate? androidGps, GpsCoordinate? userGps)
        {
            if (batteryBoxGps == null && androidGps == null && userGps == null)
                throw new ArgumentException("Must provide at least one valid coordinate!");

            this.BatteryBoxGps = batteryBoxGps;
            this.AndroidGps = androidGps;

            // Do not keep the user gps if it is the same as any of the others, 
            // because then we compare this structure (not only the userGps),
            // to determine if the location has changed for the session.
            if (userGps != null && userGps == androidGps || userGps == batteryBoxGps)
            {
                this.userGps = null;
            }
            else
            {
                this.userGps = userGps;
            }
        }

        public static ProjectLocations From(GpsCoordinate? batteryBoxGps, GpsCoordinate? androidGps, GpsCoordinate? userGps)
        {
            return (batteryBoxGps == null && androidGps == null && userGps == null) ? null : new ProjectLocations(batteryBoxGps, androidGps, userGps);
        }

        public GpsCoordinate? BatteryBoxGps { get; }
        public GpsCoordinate? AndroidGps { get; }
        public GpsCoordinate? UserGps { get { return userGps; } }
           

        /// <summary>
        /// Priority is user, then Android, then battery box. The final Value cannot throw on a
        /// constructed instance, because a user position is only dropped when an equal, non-null
        /// one remains.
        /// </summary>
        public GpsCoordinate GpsToUse
        {
            get
            {
                if (UserGps != null)
                    return UserGps.Value;

                if (AndroidGps != null)
                    return AndroidGps.Value;

                return BatteryBoxGps.Value;
            }
        }

        public string ToString(GpsCoordinate.StringFormat format)
        {
            return GpsToUse.ToString(format);
        }

        public override string ToString()
        {
            return GpsToUse.ToString();
        }
    }
}
