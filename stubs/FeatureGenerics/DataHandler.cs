// Stand-in for the host program's FeatureGenerics library: feature data as it is saved to files,
// and the base of a data handler, which runs a script's reads and writes against the driver.
using System;
using System.Collections.Generic;
using System.Data;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeatureGenerics.DataHandler
{
    public class FeatureData
    {
        public FeatureData(string featureId, int? featureIdExtension, int featureVersion)
        {
            FeatureId = featureId;
            FeatureIdExtension = featureIdExtension;
            FeatureVersion = featureVersion;
        }

        public string FeatureId { get; }

        public int? FeatureIdExtension { get; }

        public int FeatureVersion { get; set; }

        public Dictionary<string, FeatureItemData> ItemData { get; } = new Dictionary<string, FeatureItemData>();
    }

    public class FeatureItemData
    {
        public string ItemName { get; set; }

        public DataTable FeatureData { get; set; }
    }

    public class PrivilegesData
    {
    }

    public interface IFileDataHandler
    {
        bool IsDataValidForSaving();

        FeatureData GetFeatureData(bool allowSaving);

        FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);
    }

    public abstract class FeatureDataHandlerBase
    {
        protected FeatureDataHandlerBase(FeatureViewModel model, IFeatures featureSet)
        {
            Model = model;
            TempModel = (FeatureViewModel)model?.Clone();
            FeatureId = featureSet.FeatureId;
        }

        /// <summary>
        /// Raised with a title and a message when the handler reports an error.
        /// </summary>
        public event Action<string, string> ErrorMessage;

        public FeatureViewModel Model { get; }

        /// <summary>
        /// The model that the driver's replies fill; the host copies it into Model after a read.
        /// </summary>
        public FeatureViewModel TempModel { get; set; }

        public FeatureScript Script { get; set; }

        public NetworkNode ReadNode { get; set; }

        public NetworkNode WriteNode { get; set; }

        public string FeatureId { get; }

        public abstract void ReadEnabled();

        public abstract void WriteEnabled();

        public virtual void ReadConfiguration()
        {
        }

        public virtual void WriteConfiguration()
        {
        }

        public abstract void HandleFeatureDataReceived(string featureName);

        protected void InvokeErrorMessage(string title, string message = null)
        {
            ErrorMessage?.Invoke(title, message);
        }

        /// <summary>
        /// Runs the action, which queues the script's work, has the script run its queue, and hands
        /// the script's table of that name on when the driver's replies filled it.
        /// </summary>
        protected void ExecuteReadWriteFunction(Action action, string featureName)
        {
            action();
            Script.ExecuteQueue();
            if (Script.GetData(featureName).Rows.Count > 0)
            {
                HandleFeatureDataReceived(featureName);
            }
        }
    }
}
