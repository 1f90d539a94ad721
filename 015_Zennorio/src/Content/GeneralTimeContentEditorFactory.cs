using System;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model.Math;
using Zennorio.DataFlow;
using Zennorio.Content;
using Zennorio.TimeRowReaders;
using Zennorio.SerialPorts;
using Zennorio.Model;
using Zennorio.Model.IO.Setting;

using static Zennorio.ArborSonic3D.Utils.Range;
using Zennorio.Gui;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;

using static Zennorio.DataFlow.Validators;
using Double = System.Double;
using Zennorio.Model.Units;
using Zennorio.Model.OuterExtSensorPositions;
using Zennorio.SerialPort;

namespace Zennorio.Content
{
	/// <summary>
	/// Builds a new editor on every Get, using the preferred translator and settings from the
	/// registry.
	/// </summary>
	public class GeneralTimeContentEditorFactory : ServiceBase, IObjectProvider<IDataEditor<TimeContent>>
	{
		public IDataEditor<TimeContent> Get()
		{
			return new GeneralTimeContentEditor(Registry.GetPrefered<ITranslator>(), Registry.GetPrefered<IApplicationSettings>());
		}
	}
}
