/*
 * Holds a setting tree as a data-flow input, along with a flag that marks the tree as hard data
 * and an optional validator predicate. After links connect, changes to the tree or the flag are
 * reported as hard-data changes, but only while the flag is true. Serialization writes the tree
 * only when it is hard data and valid, and it detaches the tree from any parent first. On load,
 * the incoming value is stored only when the flag is set.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;

namespace Zennorio.Content
{
    using SettingObject = Zennorio.ArborSonic3D.Utils.IO.Settings.SettingObject;

    public class GeneralContent : Content
	{
		protected internal GeneralContent(GeneralContentType type) : base(type)
		{
			// The tree is wrapped in a ChangedPropagatorDataInput so that FlagDataAsChanged can
			// later cast it back to that type.
			this.RegisterDataFlowProperty(this.SettingTree = new ChangedPropagatorDataInput<SettingObject>(),
										  false, true);
		    this.SettingTree.Value = new SettingObject();
            
            this.RegisterDataFlowProperty(this.IsSettingTreeHardData = new DataInput<bool>(), false, false);
            // By default the tree counts as hard data, so it is serialized and its changes are
            // reported.
            this.IsSettingTreeHardData.Value = true;

            this.RegisterDataFlowProperty(this.Validator = new DataInput<Predicate<SettingObject>>(), false, true);
        }

		protected override void OnDataLinksConnected ()
		{
			// Each handler is subscribed and then raised once, so current values take effect
			// straight after connection.
			SettingTree.Changed += OnHardDataDepsChanged;
			SettingTree.RaiseChanged();

			IsSettingTreeHardData.Changed += OnHardDataDepsChanged;
			IsSettingTreeHardData.RaiseChanged();
		}

        public static GeneralContent FindDynamicPropertiesContent(Content content)
        {    
            // The legacy child name is tried first; Find is used for the newer name only when that
            // lookup yields null.
            var legacyResult = content.TryFind("DynamicPropertiesContent"); // Legacy name
            return (GeneralContent)(legacyResult ?? content.Find("DynamicProperties"));
        }

        private void OnHardDataDepsChanged(object sender, EventArgs e)
        {
            if (IsSettingTreeHardData.Value)
            {
                OnHardDataChanged();
            }
        }

		protected override bool ValidateData()
		{
		    // Valid when the tree is valid and the validator is either not valid or accepts the
		    // tree.
		    return  SettingTree.IsValid && (!Validator.IsValid || Validator.Value(SettingTree.Value));
		}

		public IDataInput<SettingObject> SettingTree { get; private set;  }
		public IDataInput<bool>          IsSettingTreeHardData { get; private set; }
        public IDataInput<Predicate<SettingObject>> Validator { get; private set; }

	    public void FlagDataAsChanged()
	    {
	        ((ChangedPropagatorDataInput<SettingObject>) SettingTree).FlagChanged();
	    }

		public override ISettingNode SerializedState
		{
			get 
			{ 
				// A flag that is off, or a tree that is not valid, serializes as a new empty
				// object rather than the tree.
				if (!(IsSettingTreeHardData.Value && SettingTree.IsValid)) return new SettingObject();

				// Remove the setting from it's Parent so that the serialization will work properly, 
				// the user is free to call .Clone() if she wants to leave the setting node intact
				if (SettingTree.Value.Parent != null)
			    {
                    // An object parent drops the node by its name; any other parent is treated as
                    // an array of objects and drops the node itself.
                    if (SettingTree.Value.Parent.NodeType == Zennorio.ArborSonic3D.Utils.IO.Settings.SettingNodeType.Object)
                        ((SettingObject) SettingTree.Value.Parent).Remove(SettingTree.Value.Name);
                    else
                        ((SettingArrayOfObjects) SettingTree.Value.Parent).Remove(SettingTree.Value);
			    } 

				return SettingTree.Value;
			}

			set 
			{ 
				// When the flag is off, the loaded value is ignored and the tree is reset to an
				// empty object.
				if (IsSettingTreeHardData.Value)
				{
					SettingTree.Value = (SettingObject)value;
				}
				else
				{
					SettingTree.Value = new SettingObject();
				}
			}
		}
	}
}
