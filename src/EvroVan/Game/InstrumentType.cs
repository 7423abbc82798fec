/*
 * Instrument kinds; EnumMember gives each a lowercase name for serializers that honor DataContract
 * and EnumMember.
 */
using System.Runtime.Serialization;

namespace EvroVan.Game

{
    [DataContract]
    public enum InstrumentType
    {
        [EnumMember(Value = "piano")]
        Piano,
        
        [EnumMember(Value = "guitar")]
        Guitar,
        
        [EnumMember(Value = "sound")]
        Sound,
    }
    
}
