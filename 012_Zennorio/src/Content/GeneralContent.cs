/*
 * Generic content that exposes a setting tree as a data-flow input, together with a flag that
 * marks the tree as hard data and an optional validator predicate. The constructor registers all
 * three inputs and seeds an empty tree and a true flag. Once data links are connected, a change to
 * the tree or the flag calls OnHardDataChanged, but only while the flag is true. The serialized
 * state is the tree itself when it is hard data and an empty object otherwise.
 */
using System;
using System.Collections.Generic;
using Zennorio.DataFlow;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Content
{
    /// <summary>
    /// Content which is somehow generic
    /// </summary>
    internal class GeneralContent : Content
    {
        protected internal GeneralContent(GeneralContentType type)
            : base (type)
        {
            // The concrete propagator type matters because FlagDataAsChanged casts back to it to
            // call FlagChanged.
            SettingTree = new ChangedPropagatorDataInput<SettingObject>();
            RegisterDataFlowProperty(SettingTree, false, true);
            SettingTree.Value = new SettingObject();
            IsSettingTreeHardData = new DataInput<bool>();
            RegisterDataFlowProperty(IsSettingTreeHardData, false, false);
            IsSettingTreeHardData.Value = true;
            Validator = new DataInput<Predicate<SettingObject>>();
            RegisterDataFlowProperty(Validator, false, true);
        }

        protected override void OnDataLinksConnected()
        {
            // Raising Changed right after subscribing runs the current values through
            // OnHardDataDepsChanged once, even if connecting the links raised nothing.
            SettingTree.Changed += OnHardDataDepsChanged;
            SettingTree.RaiseChanged(); // just to be sure for obscure implementations
            IsSettingTreeHardData.Changed += OnHardDataDepsChanged;
            IsSettingTreeHardData.RaiseChanged(); // just to be sure for obscure implementations
        }

        public IDataInput<SettingObject> SettingTree { get; private set; }
        public IDataInput<bool> IsSettingTreeHardData { get; private set; }
        public IDataInput<Predicate<SettingObject>> Validator { get; private set; }

        public void FlagDataAsChanged()
        {
            ((ChangedPropagatorDataInput<SettingObject>)SettingTree).FlagChanged();
        }

        public static GeneralContent FindDynamicPropertiesContent(Content content)
        {
            Content dynPropContent = content.TryFind("DynamicPropertiesContent");
            if (dynPropContent == null)
            {
                dynPropContent = content.Find("DynamicProperties");
            }
            // Throws InvalidCastException if the found content is not a GeneralContent.
            return (GeneralContent)dynPropContent;
        }

        private void OnHardDataDepsChanged(object sender, EventArgs e)
        {
            if (IsSettingTreeHardData.Value)
                OnHardDataChanged();
        }

        protected override bool ValidateData()
        {
            // An unset or invalid validator skips the check. For example, a valid tree with no
            // validator gives true.
            return SettingTree.IsValid && (!Validator.IsValid || Validator.Value(SettingTree.Value));
        }

        public override ISettingNode SerializedState
        {            
            get 
            {
                if (!IsSettingTreeHardData.Value || !SettingTree.IsValid)
                {
                    return new SettingObject();
                }
                // A tree that still has a parent is removed from it, by name from an object parent
                // or by reference from an array parent, so the returned node stands alone.
                if (SettingTree.Value.Parent != null)
                {
                    // detach from parent
                    if (SettingTree.Value.Parent.NodeType == SettingNodeType.Object)
                        ((SettingObject)SettingTree.Value.Parent).Remove(SettingTree.Value.Name);
                    else
                        ((SettingArrayOfObjects)SettingTree.Value.Parent).Remove(SettingTree.Value);

                }
                return SettingTree.Value; 
            }
            set
            {
                if (IsSettingTreeHardData.Value)
                {
                    SettingTree.Value = (SettingObject)value;
                }
                else
                {
                    // When the tree is not hard data, the incoming value is dropped and an empty
                    // object is stored instead.
                    SettingTree.Value = new SettingObject();
                }
            }
        }
    }
}
