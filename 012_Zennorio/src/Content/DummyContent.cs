/*
 * Placeholder content with no state: it ignores data link connection, always serializes to a fresh
 * empty setting object, and throws away any state assigned to it.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Content
{
    internal class DummyContent : Content
    {
        protected internal DummyContent(DummyContentType type) : base(type)
        {
        }

        protected override void OnDataLinksConnected() { }

        public override ISettingNode SerializedState
        {
            get { return SerializedStateObject; }
            set
            {
                // Only null or an object node gets past the Ensure check and the cast.
                if (value != null)
                    Ensure.IsTrue(value.IsObject, "value.IsObject");
                SerializedStateObject = (SettingObject)value;
            }
        }

        private SettingObject SerializedStateObject
        {
            get { return new SettingObject(); }
            set { }
        }
    }
}
