using System.Collections.Generic;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;
using Zennorio.Model.Units;

namespace Zennorio.Evaluation {

	/// <summary>
	/// The storage class for all the algorithms the user may request to be used on a particular picturebox.
	/// </summary>
	public class PictureBoxAlgorithmCollection : List<IPictureBoxAlgorithm>, ISettingSerializable  {

		#region Constructor

		/// <summary>
		/// This is the default constructor of the class.
		/// </summary>
		public PictureBoxAlgorithmCollection(IUnitsService unitsService) {
			// The units service is kept only to pass to the unit-aware algorithms created during
			// deserialization.
			this.unitsService = unitsService;
		}
		#endregion // Constructor

		#region Settings
		// This field stores the instance of the current unit settings
		private IUnitsService unitsService;

		#region Standard Setting Value Name Storage Constants
		// This is the setting name to store the algorithm type inside a serialized setting object.
		private const string c_sType = "Type";
		// This is the setting name to store the object with the state of the selected algorithm inside a serialized setting object.
		private const string c_sState = "State";
		#endregion // Standard Setting Value Name Storage Constants

		/// <summary>
		/// Implements the ISettingSerializable interface.
		/// </summary>
		public ISettingNode SerializedState {
			get {
				// Each element stores the algorithm type next to its state, so that the setter
				// knows which concrete class to create.
				SettingArrayOfObjects returnValue = new SettingArrayOfObjects(); // create a new array to store all the setting
				foreach (IPictureBoxAlgorithm algorithm in this) {	// loop through all the algorithms

					SettingObject item = returnValue.Add();	// add a new setting item to the array for the algorithm
					SettingValue type = item.AddValue(c_sType);	// get the type of the algorithm as a string
					type.Write(EnumHelper<PictureBoxAlgorithmType>.GetName(algorithm.Type));	// store it in the item
					
					// Explicitly specifying type for SettingObject by giving as argument 
					// the currently serialized IPictureBoxAlgorithm, which may be any of the IPictureBoxAlgorithm
					// implementations. If the type were not provided, the base class would be serialized and deserialized
					// consequently, instead of the child class, returning an exception due to the settings of the base class
					// not containing any values.
					item.SaveTo(c_sState, algorithm); // calling method SaveTo<T> with type ISerializable to get the proper serialization object
				}
				return returnValue; // return the array
			}
			set {
				SettingArrayOfObjects arr = (SettingArrayOfObjects)value; // get the array
				// This calls the new Clear, so existing algorithms are disposed before they are
				// replaced.
				this.Clear(); // clear existing settings
				if (arr != null) { // if not null
					for (int i = 0; i < arr.Count; i++) {  // loop through all the settings 
						SettingObject itemSetting = arr[i]; // get the item
						
						// make sure it contains the settings we expect
						Ensure.That(itemSetting, "itemSetting", SettingConditions.ContainsValue, c_sType, "c_sType", SettingValueType.String, "SettingValueType.String");
						Ensure.That(itemSetting, "itemSetting", SettingConditions.ContainsNode, c_sState, "c_sState", SettingNodeType.Object, "SettingNodeType.Object");
						SettingObject state = itemSetting.GetObject(c_sState); // get the saved state
						SettingValue type = itemSetting.GetValue(c_sType); // get the actual type

						// convert the string to enum
						PictureBoxAlgorithmType algorithmType = EnumHelper<PictureBoxAlgorithmType>.Parse(type.ReadString());
						// An enum value not handled by the switch leaves this null, and the
						// assignment below then throws.
						IPictureBoxAlgorithm algorithm = null; // create a new local instance of IPictureBoxAlgorithm
						// check to see if the type matches that of a predefined algorithm
						switch (algorithmType) {
							case PictureBoxAlgorithmType.RefLength: // if the algorithm type is the reference length
								algorithm = new RefLengthAlgorithm(this.unitsService); // create a new RefLengthAlgorithm within the local instance, and pass the unit settings
								break;
							case PictureBoxAlgorithmType.TreeCrown: // if the algorithm type is the tree crown area calculation
								algorithm = new TreeCrownAlgorithm(this.unitsService); // create a new TreeCrownAlgorithm within the local instance, and pass the unit settings
								break;
							case PictureBoxAlgorithmType.TreeTilt: // if the algorithm type is the tree tilt area calculation
								algorithm = new TreeTiltAlgorithm(); // create a new TreeTiltAlgorithm within the local instance
								break;
						}
						// Restoring state through the interface relies on each algorithm's setter
						// accepting a SettingObject.
						algorithm.SerializedState = state; // set the serialized state to the saved state
						this.Add(algorithm); // store the local instance in list
					}
				}
			}
		}
		#endregion // Settings

		/// <summary>
		/// This method clears the entire list and attempts to dispose of the
		/// shapes and points drawn on the image.
		/// </summary>
		/// <remarks>
		/// If an exception is thrown when attempting to dispose of the item, the
		/// exception is caught, and a message is logged.
		/// The loop will not stop, the exception will not propagate to the caller.
		/// </remarks>
		public new void Clear() {
			// Each item is disposed on its own, so one failing Dispose does not leave the others
			// undisposed or in the list.
			foreach (IPictureBoxAlgorithm item in this) {
				try {
					item.Dispose();
				} catch (System.Exception ex) {
					// Log as much information as we know about the object:
					FLog.Error("Failed to dispose of drawn line!", ex);
				}
			}
			// This runs even if some disposals failed, so the list is always empty afterwards.
			base.Clear();
		}
	}
}
