/*
 * Owns one relative velocity limit, with a default of 0.5 and restricted to 0..1, and connects
 * every AreaMapContent it creates to that same input.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Module;
using System;

namespace Zennorio.Content {
	public class AreaMapContentType : ContentType {

		public override void OnRegister(IRegistry registry) {
			base.OnRegister(registry);
			relative_velo_limit = new DataInput<double>() { Validator = Validators.Double.InRange(0, 1), Value = 0.5 };
		}

		#region DataFlow

		private DataInput<double> relative_velo_limit;

		#endregion

		public override Content Create() {
			var n = new AreaMapContent(this);
			// OnRegister must have run first so that relative_velo_limit exists.
			n.RelativeVelocityLimit.Connect(relative_velo_limit);
			return n;
		}
	}
}
