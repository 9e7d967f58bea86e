// Stands in for the board maker's SDK: the base of settings objects that are serialized and cloned.
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    public abstract class AbstractSettings : IMxSerializable
    {
        protected AbstractSettings()
        {
        }

        protected AbstractSettings(MxSerializationInfo info)
        {
        }

        public abstract AbstractSettings CloneSettings();

        public virtual void GetObjectData(MxSerializationInfo info)
        {
        }
    }
}
