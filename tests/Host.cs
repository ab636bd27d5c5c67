/*
 * Wires one feature plug-in to a StandInDriver the way the host program does, so tests can drive
 * it through its data handler and then look at the driver's memory directly. Open builds the view
 * model, the data handler and the script, in that order. Write and Read then go through the
 * handler, while Memory and Poke reach the driver's memory banks at node address 1 without the
 * script. Two hosts that share one driver see the same memory, so one can read back what the other
 * wrote.
 */
using System;
using System.Collections.Generic;
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace FeatureMtpIndoor.Tests
{
    /// <summary>
    /// The script ids as the plug-ins hold them.
    /// </summary>
    internal static class ScriptIds
    {
        internal const string DimmingDeviceA = "CFHXtq8pPOz6Wn7qKgMywZlQfuI/DO8eWwbriL/4y8Q=";
        internal const string DimmingDeviceB = "m/IXxvHqsegezgL/DUSrS6lQfuI/DO8eWwbriL/4y8Q=";
        internal const string ResistanceDevice = "XwcMemMRB/RKzdn1Eor1pKlQfuI/DO8eWwbriL/4y8Q=";
        internal const string EnabledFeature = "i5MIKvTYjzU/ygBb7Lc8TalQfuI/DO8eWwbriL/4y8Q=";
        internal const string NtcSettingFeature = "8r0x91awv2ZOrcOyOyy8K5lQfuI/DO8eWwbriL/4y8Q=";
        internal const string MtpOutdoor = "7M0AzZCNqmQ6VoyESvjQy6lQfuI/DO8eWwbriL/4y8Q=";
        internal const string MtpLite = "LMne14jfes4Kf99XsojU0KlQfuI/DO8eWwbriL/4y8Q=";
    }

    /// <summary>
    /// Does the host's part for one plug-in against the stand-in driver.
    /// </summary>
    internal sealed class Host
    {
        /// <summary>
        /// The memory bank that holds the indoor registers; the tests use its offsets 5 to 15, 0xA0
        /// and 0xA1.
        /// </summary>
        internal const ushort IndoorBank = 0x34;

        /// <summary>
        /// The order matters: the handler needs the initialized model, and the script is bound to
        /// the driver, which must already be set.
        /// </summary>
        private Host(IFeaturePlugin plugin, string scriptId, int featureVersion, IDeviceProperties properties, StandInDriver driver)
        {
            Driver = driver;
            Model = plugin.GetViewModel(featureVersion, plugin.FeatureId, plugin.FeatureId);
            plugin.InitializeViewModel(properties, Model);
            Handler = plugin.GetDataHandler(Model, null);
            Handler.Script = plugin.GetScript(scriptId, Driver);
            // One node object serves both reading and writing, so Memory and Poke reach the same
            // device memory the script uses.
            Handler.ReadNode = Handler.WriteNode = new NetworkNode { Address = 1 };
            // Only the title is kept, and the tests compare Errors against formatted titles.
            Handler.ErrorMessage += (title, message) => Errors.Add(title);
        }

        internal StandInDriver Driver { get; }

        internal FeatureViewModel Model { get; }

        internal FeatureDataHandlerBase Handler { get; }

        /// <summary>
        /// Throws InvalidCastException if the handler does not implement IFileDataHandler.
        /// </summary>
        internal IFileDataHandler Files => (IFileDataHandler)Handler;

        internal List<string> Errors { get; } = new List<string>();

        /// <summary>
        /// Opens the plug-in as the host does, against its own driver or the one given.
        /// </summary>
        internal static Host Open(IFeaturePlugin plugin, string scriptId, int featureVersion = 1, IDeviceProperties properties = null, StandInDriver driver = null)
        {
            // Passing another host's driver lets this host read what that one wrote.
            return new Host(plugin, scriptId, featureVersion, properties ?? new DeviceProperties(), driver ?? new StandInDriver());
        }

        internal void Write()
        {
            // The enabled flag is written before the configuration.
            Handler.WriteEnabled();
            Handler.WriteConfiguration();
        }

        /// <summary>
        /// Reads into a fresh copy of the model and hands it back.
        /// </summary>
        internal FeatureViewModel Read()
        {
            // Reading into a clone leaves Model as it was written, so tests can compare the two.
            Handler.TempModel = (FeatureViewModel)Model.Clone();
            Handler.ReadEnabled();
            Handler.ReadConfiguration();
            return Handler.TempModel;
        }

        internal byte[] Memory(ushort bank, byte address, int length)
        {
            // The length is cast to a byte, so only lengths up to 255 come through unchanged.
            return Driver.ReadMemoryBank(Handler.ReadNode, bank, address, (byte)length);
        }

        /// <summary>
        /// Sets raw bytes around the script, unlocking the bank before the write and locking it
        /// again afterwards.
        /// </summary>
        internal void Poke(ushort bank, byte address, params byte[] data)
        {
            Driver.UnlockMemoryBank(Handler.WriteNode, bank);
            Driver.WriteMemoryBank(Handler.WriteNode, bank, address, data);
            Driver.LockMemoryBank(Handler.WriteNode, bank);
        }
    }
}
