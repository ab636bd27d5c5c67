/*
 * Moves the MTP indoor feature's settings between the view model, saved feature data and a device
 * script. GetFeatureData flattens the current model into a one-row table, and SetFeatureData
 * converts loaded data to the current version before filling a clone of the model from it. The
 * read methods ask the script for each value. HandleFeatureDataReceived then copies each answer
 * into TempModel, keyed by feature name. WriteConfiguration sends the current model to the script,
 * where only the temperature range and dim level are always written and the resistance and NTC
 * items depend on which interfaces the script implements.
 */
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Utility;

internal class MtpIndoorDataHandler : FeatureDataHandlerBase, IFileDataHandler
{
	/// <summary>
	/// Typed view of the base model; the cast throws if the base holds another view model type.
	/// </summary>
	private MTPIndoorViewModelData Model
	{
		get
		{
			return (MTPIndoorViewModelData)base.Model;
		}
	}

	/// <summary>
	/// Typed view of the base temp model, which is the model that device replies are written into.
	/// </summary>
	private MTPIndoorViewModelData TempModel
	{
		get
		{
			return (MTPIndoorViewModelData)base.TempModel;
		}
	}

	public MtpIndoorDataHandler(MTPIndoorViewModel model, Utility.IFeatures featureset) : base(model, featureset)
	{
	}

	public bool IsDataValidForSaving()
	{
		return base.Model.IsValid;
	}

	/// <summary>
	/// With invalid data an error is raised and the result has no items; with allowSaving false it
	/// also has no items. Otherwise it holds the Values table and, only when LED light engines
	/// exist, a second single-column table with their flag.
	/// </summary>
	public FeatureData GetFeatureData(bool allowSaving)
	{
		FeatureData featureData = new FeatureData(base.FeatureId, base.Model.FeatureIdExtension, base.Model.FeatureVersion);
		if (!base.Model.IsValid)
		{
			string messageText = string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, base.FeatureId);
			base.InvokeErrorMessage(messageText, null);
		}
		else if (allowSaving)
		{
			DataTable item = ToDataTable();
			FeatureItemData featureItemData = new FeatureItemData();
			featureItemData.ItemName = FeatureSet.MtpIndoor.Values;
			featureItemData.FeatureData = item;
			featureData.ItemData.Add(featureItemData.ItemName, featureItemData);
			if (Model.HasLedLightEngines)
			{
				DataTable dataTable = new DataTable(FeatureSet.MtpIndoor.LedLightEnginesEnabled);
				dataTable.Columns.Add(FeatureSet.MtpIndoor.LedLightEnginesEnabled, typeof(bool));
				dataTable.Rows.Add(Model.LightEnginesEnabled.Value);
				featureItemData = new FeatureItemData();
				featureItemData.ItemName = FeatureSet.MtpIndoor.LedLightEnginesEnabled;
				featureItemData.FeatureData = dataTable;
				featureData.ItemData.Add(featureItemData.ItemName, featureItemData);
			}
		}
		return featureData;
	}

	/// <summary>
	/// Returns null when conversion is impossible or throws, or when no Values item exists;
	/// otherwise returns a validated clone, so Model itself is never changed here.
	/// </summary>
	public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
	{
		int featureVersion = Model.FeatureVersion;
		IFeatureConversion featureConversion = new MtpIndoorFeatureConversion();
		if (featureConversion.ConversionPossible(data, featureVersion))
		{
			List<string> messages = new List<string>();
			try
			{
				featureConversion.ConvertData(data, featureVersion, messages);
			}
			catch (Exception)
			{
				base.InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_LoadedDataIsNotValid, data.FeatureId), null);
				return null;
			}
		}
		else
		{
			base.InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, data.FeatureId, data.FeatureVersion), null);
			return null;
		}
		if (data.ItemData.ContainsKey(FeatureSet.MtpIndoor.Values))
		{
			// Cloning keeps Model unchanged; the caller decides whether to adopt the returned
			// model.
			MTPIndoorViewModelData model = (MTPIndoorViewModelData)Model.Clone();
			FeatureItemData featureItemData = data.ItemData[FeatureSet.MtpIndoor.Values];
			DataTable featureData = featureItemData.FeatureData;
			// The Enabled column only exists in data saved from a model with HasEnabled, so its
			// presence is checked as well.
			if (allowLoadingEnabled && model.HasEnabled && featureData.Columns.Contains("Enabled"))
			{
				model.FeatureEnabled = (bool)featureData.Rows[0]["Enabled"];
			}
			// When configuration loading is off, the clone is returned unchanged apart from the
			// enabled flag and validation.
			if (allowLoadingConfiguration)
			{
				// An unknown or unparsable NTC name falls back to the Custom entry, with an error
				// message.
				MtpIndoorResistance resistance = GetDefaultNtcType(featureData);
				model.SelectedResistanceIndex.Value = Model.AvailableResistances.IndexOf(resistance);
				if (model.HasLedLightEngines)
				{
					if (data.ItemData.ContainsKey(FeatureSet.MtpIndoor.LedLightEnginesEnabled))
					{
						FeatureItemData ledLightEnginesItem = data.ItemData[FeatureSet.MtpIndoor.LedLightEnginesEnabled];
						model.LightEnginesEnabled.Value = (bool)ledLightEnginesItem.FeatureData.Rows[0][FeatureSet.MtpIndoor.LedLightEnginesEnabled];
					}
				}
				// Row 0 is read without a bounds check, so an empty Values table throws here and
				// the conversion catch above does not cover it.
				model.BetaValue.Value = (int)featureData.Rows[0]["betaValue"];
				model.ResistanceValue.Value = (int)featureData.Rows[0]["Resistance"];
				if (base.FeatureId == FeatureSet.MtpIndoor.FeatureId)
				{
					// Limits are applied from the loaded resistance and beta before the schedule
					// values are set, so the dim and switch-off values below are stored against
					// the new limits.
					MtpIndoorResistanceHelper.ApplyResistanceLimits(model.Schedule, MtpIndoorResistanceHelper.BuildResistanceFromModel(model));
				}
				model.Schedule.DimLevel.Value = (int)featureData.Rows[0]["DimLevel"];
				// The saved column names are crossed: RStartDim is stored under DimEnd and
				// RStopDim under DimStart. ToDataTable and HandleFeatureDataReceived use the same
				// mapping, so all three must change together.
				model.Schedule.RStartDim.Value = (int)featureData.Rows[0]["DimEnd"];
				model.Schedule.RStopDim.Value = (int)featureData.Rows[0]["DimStart"];
				// SwitchOff is only read when the model has a turn-off point; otherwise the clone
				// keeps its current value.
				if (model.HasTurnOffPoint.Value)
				{
					model.Schedule.RTurnOff.Value = (int)featureData.Rows[0]["SwitchOff"];
				}
			}
			model.Validate();
			return model;
		}
		return null;
	}

	/// <summary>
	/// Scripts that do not implement EnabledFeature are skipped without a read.
	/// </summary>
	public override void ReadEnabled()
	{
		EnabledFeature enabledScript = base.Script as EnabledFeature;
		if (enabledScript != null)
		{
			base.ExecuteReadWriteFunction(delegate
			{
				enabledScript.RequestEnabled(ReadNode);
			}, FeatureSet.MtpIndoor.Enabled);
		}
	}

	public override void ReadConfiguration()
	{
		// Hard cast: a script that is not an MtpIndoorScriptBase throws here. The NTC and
		// resistance reads are optional, while temperature values and dim level are always
		// requested.
		MtpIndoorScriptBase mtpScript = (MtpIndoorScriptBase)base.Script;
		NtcSettingFeature ntcSettingScript = mtpScript as NtcSettingFeature;
		if (ntcSettingScript != null)
		{
			base.ExecuteReadWriteFunction(delegate
			{
				ntcSettingScript.RequestNtcSetting(ReadNode);
			}, FeatureSet.MtpIndoor.SelectedNtcSetting);
		}
		ResistanceDevice resistanceScript = mtpScript as ResistanceDevice;
		if (resistanceScript != null)
		{
			base.ExecuteReadWriteFunction(delegate
			{
				resistanceScript.ReadResistance(ReadNode);
			}, FeatureSet.MtpIndoor.Resistance);
		}
		base.ExecuteReadWriteFunction(delegate
		{
			mtpScript.SubmitTempValuesNode(ReadNode);
		}, FeatureSet.MtpIndoor.TempValues);
		base.ExecuteReadWriteFunction(delegate
		{
			mtpScript.SubmitDimLevelNode(ReadNode);
		}, FeatureSet.MtpIndoor.DimLevel);
	}

	public override void WriteEnabled()
	{
		EnabledFeature enabledScript = base.Script as EnabledFeature;
		if (enabledScript != null)
		{
			base.ExecuteReadWriteFunction(delegate
			{
				enabledScript.SetEnabled(base.Model.FeatureEnabled, WriteNode);
			}, FeatureSet.MtpIndoor.Enabled);
		}
	}

	public override void WriteConfiguration()
	{
		MtpIndoorScriptBase mtpScript = (MtpIndoorScriptBase)base.Script;
		// The values are copied into locals before the delegates are built, so each delegate uses
		// this snapshot rather than reading Model when it runs.
		int dimStart = Model.Schedule.RStartDim.Value;
		int dimStop = Model.Schedule.RStopDim.Value;
		int switchOff = Model.Schedule.RTurnOff.Value;
		int dimLevel = Model.Schedule.DimLevel.Value;
		// With a turn-off point the switch-off value is sent along with the range; otherwise only
		// the start and stop values are sent.
		if (Model.HasTurnOffPoint.Value)
		{
			base.ExecuteReadWriteFunction(delegate
			{
				mtpScript.SubmitTempRangeSwitch(dimStart, dimStop, switchOff, WriteNode);
			}, FeatureSet.MtpIndoor.TempValues);
		}
		else
		{
			base.ExecuteReadWriteFunction(delegate
			{
				mtpScript.SubmitTempRange(dimStart, dimStop, WriteNode);
			}, FeatureSet.MtpIndoor.TempValues);
		}
		base.ExecuteReadWriteFunction(delegate
		{
			mtpScript.SubmitDimLevel(dimLevel, WriteNode);
		}, FeatureSet.MtpIndoor.DimLevel);
		ResistanceDevice resistanceScript = base.Script as ResistanceDevice;
		if (resistanceScript != null)
		{
			int resistance = Model.ResistanceValue.Value;
			int betaValue = Model.BetaValue.Value;
			base.ExecuteReadWriteFunction(delegate
			{
				resistanceScript.WriteResistance(resistance, betaValue, WriteNode);
			}, FeatureSet.MtpIndoor.Resistance);
		}
		NtcSettingFeature ntcSettingScript = mtpScript as NtcSettingFeature;
		if (ntcSettingScript != null)
		{
			List<MtpIndoorResistance> ntcResistanceItems = Model.AvailableResistances;
			// An index equal to Count, which SetModelToNtcSetting assigns when no entry matches,
			// stops the write here before the NTC setting is sent.
			if (!(Model.SelectedResistanceIndex.Value < ntcResistanceItems.Count))
			{
				throw new ArgumentOutOfRangeException(FeatureMtpIndoor.Strings.ResourceText30);
			}
			MTPIndoorViewModelData.NtcOptions selectedOption = ntcResistanceItems[Model.SelectedResistanceIndex.Value].Name;
			// An enabled LED light engine overrides the selected NTC option.
			NtcSetting ntcSetting = ConvertToNtcSetting(selectedOption, Model.LightEnginesEnabled.Value);
			base.ExecuteReadWriteFunction(delegate
			{
				ntcSettingScript.SetNtcSetting(ntcSetting, WriteNode);
			}, FeatureSet.MtpIndoor.SelectedNtcSetting);
		}
	}

	/// <summary>
	/// The table is fetched for every name, and names that match no branch are ignored. Every
	/// branch writes to TempModel, but the turn-off check uses Model.
	/// </summary>
	public override void HandleFeatureDataReceived(string featureName)
	{
		DataTable table = base.Script.GetData(featureName);
		if (featureName == FeatureSet.MtpIndoor.TempValues)
		{
			// Same crossed column mapping as in SetFeatureData.
			TempModel.Schedule.RStartDim.Value = (int)table.Rows[0]["DimEnd"];
			TempModel.Schedule.RStopDim.Value = (int)table.Rows[0]["DimStart"];
			if (Model.HasTurnOffPoint.Value)
			{
				TempModel.Schedule.RTurnOff.Value = (int)table.Rows[0]["SwitchOff"];
			}
		}
		else if (featureName == FeatureSet.MtpIndoor.DimLevel)
		{
			TempModel.Schedule.DimLevel.Value = (int)table.Rows[0]["DimLevel"];
		}
		else if (featureName == FeatureSet.MtpIndoor.Resistance)
		{
			TempModel.ResistanceValue.Value = (int)table.Rows[0]["Resistance"];
			TempModel.BetaValue.Value = (int)table.Rows[0]["betaValue"];
			if (base.FeatureId == FeatureSet.MtpIndoor.FeatureId)
			{
				// Limits are recomputed after both resistance and beta are stored, and again after
				// an NTC setting arrives, because either may change them.
				MtpIndoorResistanceHelper.ApplyResistanceLimits(TempModel.Schedule, MtpIndoorResistanceHelper.BuildResistanceFromModel(TempModel));
			}
		}
		else if (featureName == FeatureSet.MtpIndoor.Enabled)
		{
			TempModel.FeatureEnabled = (bool)table.Rows[0][FeatureSet.MtpIndoor.Enabled];
		}
		else if (featureName == FeatureSet.MtpIndoor.SelectedNtcSetting)
		{
			NtcSetting selectedResistance = (NtcSetting)table.Rows[0][FeatureSet.MtpIndoor.SelectedNtcSetting];
			SetModelToNtcSetting(selectedResistance, TempModel);
			if (base.FeatureId == FeatureSet.MtpIndoor.FeatureId)
			{
				MtpIndoorResistanceHelper.ApplyResistanceLimits(TempModel.Schedule, MtpIndoorResistanceHelper.BuildResistanceFromModel(TempModel));
			}
		}
	}

	/// <summary>
	/// Values are added in the same order as the columns, so an added or removed column must be
	/// matched in the list. Enabled is conditional in both places.
	/// </summary>
	private DataTable ToDataTable()
	{
		DataTable dataTable = new DataTable();
		dataTable.Columns.Add("DimLevel", typeof(int));
		dataTable.Columns.Add("DimEnd", typeof(int));
		dataTable.Columns.Add("DimStart", typeof(int));
		dataTable.Columns.Add("SwitchOff", typeof(int));
		dataTable.Columns.Add("Resistance", typeof(int));
		dataTable.Columns.Add("betaValue", typeof(int));
		if (base.Model.HasEnabled)
		{
			dataTable.Columns.Add("Enabled", typeof(bool));
		}
		dataTable.Columns.Add("SelectedNtcSetting", typeof(string));
		List<object> list = new List<object>
		{
			Model.Schedule.DimLevel.Value,
			Model.Schedule.RStartDim.Value,
			Model.Schedule.RStopDim.Value,
			Model.Schedule.RTurnOff.Value,
		};
		list.Add(Model.ResistanceValue.Value);
		list.Add(Model.BetaValue.Value);
		if (base.Model.HasEnabled)
		{
			list.Add(Model.FeatureEnabled);
		}
		// The List indexer throws ArgumentOutOfRangeException if SelectedResistanceIndex is not a
		// valid position, for example Count.
		list.Add(Model.AvailableResistances[Model.SelectedResistanceIndex.Value].Name.ToString());
		dataTable.Rows.Add(list.ToArray());
		return dataTable;
	}

	/// <summary>
	/// Both failure paths raise the same message and choose Custom. SingleOrDefault throws if two
	/// entries share a name, and returns null if no Custom entry exists.
	/// </summary>
	private MtpIndoorResistance GetDefaultNtcType(DataTable table)
	{
		MTPIndoorViewModelData.NtcOptions ntcOption;
		try
		{
			ntcOption = (MTPIndoorViewModelData.NtcOptions)Enum.Parse(typeof(MTPIndoorViewModelData.NtcOptions), (string)table.Rows[0]["SelectedNtcSetting"]);
		}
		catch (ArgumentException)
		{
			InvokeErrorMessage(FeatureMtpIndoor.Strings.ResourceText01, null);
			ntcOption = MTPIndoorViewModelData.NtcOptions.Custom;
		}
		MtpIndoorResistance mtpIndoorResistance = Model.AvailableResistances.SingleOrDefault((MtpIndoorResistance x) => x.Name == ntcOption);
		if (mtpIndoorResistance == null)
		{
			InvokeErrorMessage(FeatureMtpIndoor.Strings.ResourceText01, null);
			mtpIndoorResistance = Model.AvailableResistances.SingleOrDefault((MtpIndoorResistance x) => x.Name == MTPIndoorViewModelData.NtcOptions.Custom);
		}
		return mtpIndoorResistance;
	}

	/// <summary>
	/// Example: Ntc2 with LED engines enabled gives LedLightEngines; Ntc2 without them gives Ntc2.
	/// </summary>
	private NtcSetting ConvertToNtcSetting(MTPIndoorViewModelData.NtcOptions selectedOption, bool ledLightEnginesEnabled)
	{
		if (ledLightEnginesEnabled)
		{
			return NtcSetting.LedLightEngines;
		}
		switch (selectedOption)
		{
		case MTPIndoorViewModelData.NtcOptions.Custom:
			return NtcSetting.Custom;
		case MTPIndoorViewModelData.NtcOptions.Ntc1:
			return NtcSetting.Ntc1;
		case MTPIndoorViewModelData.NtcOptions.Ntc2:
			return NtcSetting.Ntc2;
		case MTPIndoorViewModelData.NtcOptions.Ntc3:
			return NtcSetting.Ntc3;
		default:
			throw new ArgumentOutOfRangeException(FeatureMtpIndoor.Strings.ResourceText08);
		}
	}

	/// <summary>
	/// LedLightEngines only sets the flag and leaves the selected index as it was. Every other
	/// setting clears the flag and selects a list entry, with Unknown treated as Custom.
	/// </summary>
	private void SetModelToNtcSetting(NtcSetting selectedSetting, MTPIndoorViewModelData model)
	{
		if (selectedSetting == NtcSetting.LedLightEngines)
		{
			model.LightEnginesEnabled.Value = true;
			return;
		}
		model.LightEnginesEnabled.Value = false;
		MTPIndoorViewModelData.NtcOptions selectedOption;
		switch (selectedSetting)
		{
		case NtcSetting.Unknown:
		case NtcSetting.Custom:
			selectedOption = MTPIndoorViewModelData.NtcOptions.Custom;
			break;
		case NtcSetting.Ntc1:
			selectedOption = MTPIndoorViewModelData.NtcOptions.Ntc1;
			break;
		case NtcSetting.Ntc2:
			selectedOption = MTPIndoorViewModelData.NtcOptions.Ntc2;
			break;
		case NtcSetting.Ntc3:
			selectedOption = MTPIndoorViewModelData.NtcOptions.Ntc3;
			break;
		default:
			throw new ArgumentOutOfRangeException(FeatureMtpIndoor.Strings.ResourceText08);
		}
		// The lookup uses Model's list while the fallback index uses the target model's Count, so
		// with three entries and no match the index becomes 3.
		MtpIndoorResistance mtpIndoorResistance = Model.AvailableResistances.SingleOrDefault((MtpIndoorResistance x) => x.Name == selectedOption);
		model.SelectedResistanceIndex.Value = ((mtpIndoorResistance == null) ? model.AvailableResistances.Count : Model.AvailableResistances.IndexOf(mtpIndoorResistance));
	}
}
