/*
 * A placeholder content whose serialized state always reads back as a new, empty setting object.
 * Values written to it are checked for being object nodes and then dropped, so nothing survives a
 * save and load cycle.
 */
namespace Zennorio.Content
{
    using Zennorio.ArborSonic3D.Utils.IO.Settings;
    using Zennorio.ArborSonic3D.Utils.Validation;
    using Zennorio.DataFlow;
    using ISetting = Zennorio.ArborSonic3D.Utils.IO.Settings.ISetting;
    using Zennorio.ArborSonic3D.Utils;

    public class DummyContent : Content
    {
        protected internal DummyContent(DummyContentType type) : base(type) { }
        protected override void OnDataLinksConnected () {}

		public override ISettingNode SerializedState
		{
			get { return SerializedStateObject; }
            set
			{
			    // A null value skips the check; a null or an object value alike then reaches a
			    // setter that discards it.
			    if (value != null) Ensure.IsTrue(value.IsObject, "value.IsObject");
			    SerializedStateObject = (SettingObject)value;
			}
		}

	    SettingObject SerializedStateObject
	    {
	        // Each read builds a new empty object, so no caller shares or keeps state through it.
	        get { return new SettingObject(); }
	        // ReSharper disable once ValueParameterNotUsed
	        set {}
	    }
    }
}
