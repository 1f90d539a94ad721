// ReSharper disable once CheckNamespace
namespace GeoAPI.CoordinateSystems
{
    /// <summary>
    /// Members fall into ranges: HD_ members span 1000–1999, VD_ members 2000–2999 and LD_ members
    /// 10000–32767.
    /// </summary>
    enum DatumType
    {
        HD_Min = 1000,
        /// <summary>
        /// Equals HD_Min, so ToString on 1000 may yield either name; VD_Other likewise shares 2000
        /// with VD_Min.
        /// </summary>
        HD_Other = 1000,
        HD_Classic = 1001,
        HD_Geocentric = 1002,
        HD_Max = 1999,

        VD_Min = 2000,
        VD_Other = 2000,
        VD_Orthometric = 2001,
        VD_Ellipsoidal = 2002,
        VD_AltitudeBarometric = 2003,
        VD_Normal = 2004,
        VD_GeoidModelDerived = 2005,
        VD_Depth = 2006,
        VD_Max = 2999,

        LD_Min = 10000,
        LD_Max = 32767,
    }
}
