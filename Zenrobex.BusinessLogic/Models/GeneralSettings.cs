/*
 * Holds the user's element defaults and the chosen heating system as a lazily created singleton,
 * filled from a JSON file in local application data or from hard-coded defaults. GetInstance reads
 * the file, then asks MagiComUtils for the current floor height, project file path and heating
 * systems, and matches the saved system ID against that list. Elements copy their starting values
 * from this instance. ValidateMagiCADSettings runs before an element is created or updated,
 * checking that the drawing still has the same project and system. SaveSettings writes only the
 * [DataMember] fields; room height and the system list come from the drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;

using Welvidor.ACADUtils;
using Welvidor.Utils;
using ApplicationException = Welvidor.Utils.ApplicationException;


namespace Zenrobex.BusinessLogic.Models
{
	[Serializable]
	[DataContract]
	public class GeneralSettings
	{
		[DataMember]
		double mElectricityWidth;
		[DataMember]
		string mInsulationType;
		[DataMember]
		double mWidth;
		[DataMember]
		double mDepth;
		[DataMember]
		double mWidthVertical;
		[DataMember]
		double mDepthVertical;

		/// <summary>
		/// Not a [DataMember], so it is never saved; UpdateMagicadProjectSettings fills it from the
		/// floor size's Z, and it stays at its default when nothing is loaded.
		/// </summary>
		double mRoomHeight;

		[DataMember]
		bool mElectricity;
		/// <summary>
		/// Matched by ID in InitializeSelectedSystemIndex; when no system in the drawing has this
		/// ID, the first system's ID replaces it.
		/// </summary>
		[DataMember]
		string mSystemID = "";
		[DataMember]
		string mSystemUserCodeAndName;
		[DataMember]
		string mMagiCADProjectFilePath;
		[DataMember]
		protected bool mRoofInstallation;
		[DataMember]
		protected bool mConnectElement;

		List<MagiCADSystem> mMagiCADSystems = new List<MagiCADSystem>();
		/// <summary>
		/// Index into mMagiCADSystems behind SelectedSystem, set by InitializeSelectedSystemIndex
		/// and by the SelectedSystem setter.
		/// </summary>
		int mSelectedSystemIndex;


		/// <summary>
		/// Private, so code outside the class obtains an instance through GetInstance or
		/// InitializeDefaultValues.
		/// </summary>
		GeneralSettings()
		{
		}

		static object lockobject = new object();
		static GeneralSettings INSTANCE = null;

		/// <summary>
		/// The outer null test skips the lock once the instance exists, and the inner one stops a
		/// thread that waited on the lock from reading the file a second time. If reading or the
		/// drawing query throws, INSTANCE is reset to null, so the next call tries again instead of
		/// returning a partly set instance.
		/// </summary>
		public static GeneralSettings GetInstance()
		{
			if (INSTANCE == null)
			{
				lock (lockobject)
				{
					if (INSTANCE == null)
					{
						try
						{
							INSTANCE = ReadSettings();
							INSTANCE.UpdateMagicadProjectSettings();
						}
						catch(Exception ex)
						{
							INSTANCE = null;
							throw ex;
						}
					}
				}
			}
			return INSTANCE;
		}


		public double RoomHeight
		{
			get { return mRoomHeight; }
			set { mRoomHeight = value; }
		}

		public bool Electricity
		{
			get { return mElectricity; }
			set { mElectricity = value; }
		}

		public double ElectricityWidth
		{
			get { return mElectricityWidth; }
			set { mElectricityWidth = value; }
		}

		public string InsulationType
		{
			get { return mInsulationType; }
			set { mInsulationType = value; }
		}

		public double Width
		{
			get { return mWidth; }
			set { mWidth = value; }
		}

		public double Depth
		{
			get { return mDepth; }
			set { mDepth = value; }
		}

		public double WidthVertical
		{
			get { return mWidthVertical; }
			set { mWidthVertical = value; }
		}

		public double DepthVertical
		{
			get { return mDepthVertical; }
			set { mDepthVertical = value; }
		}

		public bool RoofInstallation
		{
			get { return mRoofInstallation; }
			set { mRoofInstallation = value; }
		}

		public bool ConnectElement
		{
			get { return mConnectElement; }
			set { mConnectElement = value; }
		}

		/// <summary>
		/// Reading needs mSelectedSystemIndex to be within the system list. The setter compares
		/// titles with CompareTo; the first matching title wins, and a title not in the list leaves
		/// the ID, title and index unchanged.
		/// </summary>
		public string SelectedSystem
		{
			get { return mMagiCADSystems[mSelectedSystemIndex].Title; }
			set
			{
				for (int i = 0; i < mMagiCADSystems.Count; i++)
				{
					MagiCADSystem system = mMagiCADSystems[i];
					if (system.Title.CompareTo(value) == 0)
					{
						mSystemID = system.ID;
						mSystemUserCodeAndName = system.Title;
						mSelectedSystemIndex = i;
						break;
					}
				}
			}
		}

		public string SystemID
		{
			get { return mSystemID; }
		}

		/// <summary>
		/// Builds a new list of titles in the drawing's order on each read, so changing it does not
		/// change the settings.
		/// </summary>
		public List<string> MagiCADSystems
		{
			get
			{
				List<string> systems = new List<string>();
				foreach (MagiCADSystem system in mMagiCADSystems)
				{
					systems.Add(system.Title);
				}
				return systems;
			}
		}

		/// <summary>
		/// Restores the selection after the system list is reloaded by finding the saved ID and
		/// taking its title and index. If no ID matches, it falls back to the first system and
		/// overwrites the saved ID and title; for example, a saved ID missing from a list of three
		/// gives index 0 and system 0's ID. With an empty list only the index changes, to 0.
		/// </summary>
		void InitializeSelectedSystemIndex()
		{
			mSelectedSystemIndex = 0;
			bool isSelectedSystem = false;
			if (mMagiCADSystems.Count > 0)
			{
				for (int i = 0; i < mMagiCADSystems.Count; ++i)
				{
					MagiCADSystem system = mMagiCADSystems[i];
					if (system.ID.CompareTo(mSystemID) == 0)
					{
						mSystemUserCodeAndName = mMagiCADSystems[i].Title;
						mSelectedSystemIndex = i;
						isSelectedSystem = true;
						break;
					}
				}
				if (!isSelectedSystem)
				{
					mSystemID = mMagiCADSystems[0].ID;
					mSystemUserCodeAndName = mMagiCADSystems[0].Title;
				}
			}
		}

		/// <summary>
		/// Used when the settings file is missing or empty; room height and the system fields are
		/// left for UpdateMagicadProjectSettings to fill.
		/// </summary>
		public static GeneralSettings InitializeDefaultValues()
		{
			return new GeneralSettings()
			{
				mWidth = 350,
				mDepth = 210,
				mWidthVertical = 350,
				mDepthVertical = 170,
				RoofInstallation = false,
				Electricity = false,
				ElectricityWidth = 0,
				mInsulationType = "EI30",
				mConnectElement = true
			};
		}

		static String GetSettingsFilePath()
		{
			return AppConstants.GetApplicationLocalDataFilePath("Settings.data");
		}

		/// <summary>
		/// Returns defaults when the file is missing or empty; a file that cannot be read or parsed
		/// throws with the cause.
		/// </summary>
		static GeneralSettings ReadSettings()
		{
			GeneralSettings settings = null;
			try
			{
				string json = string.Empty;
				string filepath = GetSettingsFilePath();
				if( File.Exists(filepath))
					json = File.ReadAllText(filepath);

				if (json.Length == 0)
					settings = InitializeDefaultValues();
				else
					settings = JSonSerializer.Deserialize<GeneralSettings>(json);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Reading settings failed. " + ex.Message);
			}
			return settings;
		}

		/// <summary>
		/// Replaces the file at the path ReadSettings reads. Serialization runs outside the try, so
		/// its errors are not wrapped in ApplicationException.
		/// </summary>
		public void SaveSettings()
		{
			string json = JSonSerializer.Serialize<GeneralSettings>(this);

			try
			{
				File.WriteAllText(GetSettingsFilePath(), json);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Saving default settings failed. " + ex.Message);
			}
		}

		/// <summary>
		/// A failure in DisableMagiCADProjectFileAccessChecks is ignored so the reads below still
		/// run. When IsMagiCADLoaded is false, room height, project path and systems keep their
		/// earlier values. Any other failure is rethrown as ApplicationException carrying only the
		/// message.
		/// </summary>
		public void UpdateMagicadProjectSettings()
		{
			try
			{
				MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();
				try
				{
					magiCADUtils.DisableMagiCADProjectFileAccessChecks();
				}
				catch (Exception)
				{
				}

				if ( magiCADUtils.IsMagiCADLoaded())
				{
					Point3D roomsize = magiCADUtils.GetPartAttribute<Point3D>("", "/dwg/floor/size");
					mRoomHeight = roomsize.Z;
					mMagiCADProjectFilePath = magiCADUtils.GetPartAttribute<string>("", "/dwg/epjfilename", "");
					mMagiCADSystems = magiCADUtils.GetSystems("Heating");
					InitializeSelectedSystemIndex();
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Checks in order that MagiCAD is loaded, that the drawing's project path equals the one
		/// stored when settings were built, and that a heating system with both the saved title and
		/// the saved ID exists; the first failing check throws. A system renamed in the project
		/// fails the title test even when its ID is unchanged.
		/// </summary>
		public void ValidateMagiCADSettings()
		{
			MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();
			try
			{
				magiCADUtils.DisableMagiCADProjectFileAccessChecks();
			}
			catch (Exception)
			{
			}

			if ( !magiCADUtils.IsMagiCADLoaded())
				throw new ApplicationException("MagiCAD is not loaded");

			string filepath = magiCADUtils.GetPartAttribute<string>("", "/dwg/epjfilename", "");
			if(filepath != mMagiCADProjectFilePath)
				throw new ApplicationException("MagiCAD system for this MagiCAD project is not selected");

			List<MagiCADSystem> systems = magiCADUtils.GetSystems("Heating");
			foreach(MagiCADSystem system in systems)
			{
				if (system.Title == mSystemUserCodeAndName && system.ID == mSystemID )
					return;
			}

			throw new ApplicationException("MagiCAD system for this MagiCAD project is not selected");
		}
	}

	class HorizontalCreateParams 
	{
		public Point3D pointStart;
		public Point3D pointEnd;
		public Vector3D dir;
	}

	class ElementInfo 
	{
		public ZenrobexElement elem;
		public Point3D position;
		public Vector3D direction;
		public Vector3D normal;
	 }


}
