/*
 * Provides the base for a single tree property, holding its name, translator and editor flag, and
 * converting a subclass's state to and from setting nodes. Subclasses supply Type,
 * AssociatedControl, ToReport and the SavePropertyState/LoadPropertyState pair. The base wraps
 * these into SerializedState, a node holding type, name and state, and into State, which holds the
 * state alone. Subclasses raise StateChanged and GotFocus through the protected helpers, and the
 * owning list relays those events.
 */
using System;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Translation;

namespace Zennorio.TreeProperties
{
    public abstract class TreePropertyBase : ITreeProperty, ISettingSerializable, IDisposable
    {
        #region Construction

        /// <summary>
        /// OnLanguageChanged is virtual and empty here, so subclasses override it to react to
        /// language switches.
        /// </summary>
        public TreePropertyBase(ITranslator translator, bool bInEditor)
        {
            Ensure.IsNotNull(translator, "translator");
            this.Translator = translator;
            this.Translator.LanguageChanged += new EventHandler(OnLanguageChanged);

            this.bInEditor = bInEditor;
        }

        protected virtual void OnLanguageChanged(object sender, EventArgs e)
        {
        }

        #endregion

        #region Properties

        public abstract TreePropertyType Type { get; }

        public string Name
        {
            get { return this.sName; }
            set
            {
                // The SerializedState setter assigns through this property, so a loaded name
                // passes the same Ensure check.
                Ensure.IsNotNullOrEmptyOrLengthy(value, "value");
                this.sName = value;
            }
        }

        public abstract Control AssociatedControl { get; }
        #endregion

        #region State

        protected abstract SettingObject SavePropertyState();
        protected abstract void LoadPropertyState(SettingObject state);

        public event EventHandler StateChanged;
        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void OnStateChanged()
        {
            if (this.StateChanged != null)
                this.StateChanged(this, EventArgs.Empty);
        }

        public event EventHandler GotFocus;
        protected void OnGotFocus()
        {
            if (this.GotFocus != null)
                this.GotFocus(this, EventArgs.Empty);
        }

        protected bool IsInEditor { get { return this.bInEditor; } }
        #endregion

        #region Nasty Variables

        protected ITranslator Translator { get; private set; }
        string sName;
        bool bInEditor;
        #endregion

        #region Presentation

        protected abstract string ToReport { get; }
        #endregion

        #region Serialization

        /// <summary>
        /// Reads the abstract AssociatedControl getter and disposes whatever non-null control it
        /// returns.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.AssociatedControl != null)
                this.AssociatedControl.Dispose();
        }

        /// <summary>
        /// The getter writes Type by its enum name, because the loader parses it back by name. The
        /// setter ignores Type, since the caller has already chosen the concrete class. A node
        /// without State loads an empty SettingObject, so LoadPropertyState never receives null.
        /// Any node that is not a SettingObject fails the cast.
        /// </summary>
        public ISettingNode SerializedState
        {
            get
            {
                SettingObject node = new SettingObject();
                node.AddValue(TreePropertyList.c_sType).Write(EnumHelper<TreePropertyType>.GetName(this.Type));
                node.AddValue(TreePropertyList.c_sName).Write(this.Name);
                node.Add(TreePropertyList.c_sState, this.SavePropertyState());
                return node;
            }
            set
            {
                SettingObject node = (SettingObject)value;
                this.Name = node.GetValue(TreePropertyList.c_sName).ReadString();
                if (node.ContainsKey(TreePropertyList.c_sState))
                    this.State = node.GetObject(TreePropertyList.c_sState);
                else
                    this.State = new SettingObject();
            }
        }

        /// <summary>
        /// Each read calls SavePropertyState again, producing a fresh snapshot rather than a stored
        /// object.
        /// </summary>
        public SettingObject State
        {
            get { return this.SavePropertyState(); }
            set
            {
                Ensure.IsNotNull(value, "value");
                this.LoadPropertyState(value);
            }
        }
        #endregion
    }
}
