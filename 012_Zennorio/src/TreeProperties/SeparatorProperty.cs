/*
 * A tree property that only takes up a row: a plain, empty control with a fixed height. It has no
 * event handlers, saves an empty state, ignores any loaded state and reports nothing.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.TreeProperties
{
  public class SeparatorProperty : TreePropertyBase
  {
    /// <summary>
    /// The fixed height of 21 gives the separator a row of its own in the tree.
    /// </summary>
    private System.Windows.Forms.Control ctrl = new System.Windows.Forms.Control() { Height = 21 };

    //Contructor
    public SeparatorProperty(Zennorio.OldCommon.Translation.ITranslator translator, bool bInEditor)
      : base(translator, bInEditor)
    {
    }

    //Methods
    protected override SettingObject SavePropertyState()
    {
      return new SettingObject();
    }

    protected override void LoadPropertyState(SettingObject state)
    {
    }

    //Accessors
    public override TreePropertyType Type
    {
      get { return TreePropertyType.Separator; }
    }

    public override System.Windows.Forms.Control AssociatedControl
    {
      get { return this.ctrl; }
    }

    protected override string ToReport
    {
      // Returns null instead of text, because a separator has no value to report.
      get { return null; }
    }
  }
}
