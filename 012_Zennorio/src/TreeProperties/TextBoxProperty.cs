/*
 * Wraps a TextBox as a tree property whose whole state is its text. Text edits are reported
 * through OnStateChanged, and mouse presses through OnGotFocus.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.TreeProperties
{
  public class TextBoxProperty : TreePropertyBase
  {
    #region KEYS

    private const string c_sText = "Text";

    #endregion

    private System.Windows.Forms.TextBox ctrl = null;

    //Contructor
    public TextBoxProperty(Zennorio.OldCommon.Translation.ITranslator translator, bool bInEditor)
      : base(translator, bInEditor)
    {
      ctrl = new System.Windows.Forms.TextBox();

      ctrl.TextChanged += this.OnTextChanged;
      ctrl.MouseDown += this.OnMouseDown;
    }

    private void OnTextChanged(object sender, System.EventArgs e)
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

      // Saves the text as it is, without trimming, so spaces are kept.
      res.GetOrSetValue(c_sText).Write(this.ctrl.Text);

      return res;
    }

    protected override void LoadPropertyState(SettingObject state)
    {
      // The handler is detached only around the assignment. A state without a Text key leaves the
      // current text and raises no change.
      if (state.ContainsKey(c_sText))
      {
        //Disable event firing
        this.ctrl.TextChanged -= this.OnTextChanged;

        this.ctrl.Text = state.GetValue(c_sText).ReadString();

        //Enable event firing
        this.ctrl.TextChanged += this.OnTextChanged;
      }
    }

    //Accessors
    public override TreePropertyType Type
    {
      get { return TreePropertyType.TextBox; }
    }

    public override System.Windows.Forms.Control AssociatedControl
    {
      get { return this.ctrl; }
    }

    protected override string ToReport
    {
      // Reports the raw text exactly as it is in the box.
      get { return this.ctrl.Text; }
    }
  }
}
