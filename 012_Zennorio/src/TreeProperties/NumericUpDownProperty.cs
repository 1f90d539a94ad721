/*
 * Wraps a NumericUpDown as a tree property. Value changes are reported through OnStateChanged, and
 * mouse presses through OnGotFocus. Its state is stored as three integers: Minimum, Maximum and
 * Value.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.TreeProperties
{
  public class NumericUpDownProperty : TreePropertyBase
  {
    #region KEYS

    private const string c_sValue = "Value";
    private const string c_sMin = "Minimum";
    private const string c_sMax = "Maximum";

    #endregion

    private System.Windows.Forms.NumericUpDown ctrl = null;

    //Contructor
    public NumericUpDownProperty(Zennorio.OldCommon.Translation.ITranslator translator, bool bInEditor)
      : base(translator, bInEditor)
    {
      ctrl = new System.Windows.Forms.NumericUpDown();

      ctrl.ValueChanged += this.OnValueChanged;
      ctrl.MouseDown += this.OnMouseDown;
    }

    private void OnValueChanged(object sender, System.EventArgs e)
    {
      this.OnStateChanged();
    }

    private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      this.OnGotFocus();
    }

    //Methods
    protected override SettingObject SavePropertyState()
    {
      SettingObject res = new SettingObject();

      // The casts from decimal to int drop any fractional part, so only whole numbers are stored.
      res.GetOrSetValue(c_sMin).Write((int)this.ctrl.Minimum);
      res.GetOrSetValue(c_sMax).Write((int)this.ctrl.Maximum);
      res.GetOrSetValue(c_sValue).Write((int)this.ctrl.Value);

      return res;
    }

    protected override void LoadPropertyState(SettingObject state)
    {
      //Disable event firing
      this.ctrl.ValueChanged -= this.OnValueChanged;

      // Minimum and Maximum are set before Value so the value is checked against the loaded range;
      // NumericUpDown throws if Value falls outside it.
      if (state.ContainsKey(c_sMin)) this.ctrl.Minimum = state.GetValue(c_sMin).ReadInt32();
      if (state.ContainsKey(c_sMax)) this.ctrl.Maximum = state.GetValue(c_sMax).ReadInt32();
      if (state.ContainsKey(c_sValue)) this.ctrl.Value = state.GetValue(c_sValue).ReadInt32();

      //Enable event firing
      this.ctrl.ValueChanged += this.OnValueChanged;
    }

    //Accessors
    public override TreePropertyType Type
    {
      get { return TreePropertyType.NumericUpDown; }
    }

    public override System.Windows.Forms.Control AssociatedControl
    {
      get { return this.ctrl; }
    }

    protected override string ToReport
    {
      // Reports the value as a whole number.
      get { return ((int)this.ctrl.Value).ToString(); }
    }
  }
}
