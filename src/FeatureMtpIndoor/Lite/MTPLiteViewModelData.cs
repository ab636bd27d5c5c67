/*
 * Data layer of the MTP Lite view model: it holds an empty parameter dictionary and the enabled
 * flag, and supports cloning, copying and comparison with device data. Clone uses a private
 * constructor that builds a fresh dictionary before copying from the source.
 */
using System.Collections.Generic;
using FeatureGenerics.ViewModel;

namespace FeatureMtpIndoor.Lite
{
    public class MTPLiteViewModelData : FeatureViewModel
    {
        public MTPLiteViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            this.InitializeParameterDictionary();
            // New instances start enabled.
            this._enabled = true;
        }

        private MTPLiteViewModelData(MTPLiteViewModelData model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            this.InitializeParameterDictionary();
            // Calls the FeatureViewModel copy directly, skipping this class's override and its
            // InvokeViewModelChanged call.
            base.Copy(model);
        }

        public override object Clone()
        {
            return new MTPLiteViewModelData(this);
        }

        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            // Null or any other model type compares unequal; otherwise comparison goes to
            // EqualsWithParams.
            var otherModel = other as MTPLiteViewModelData;

            if (otherModel == null)
            {
                return false;
            }

            return EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        public override void Copy(FeatureViewModel model)
        {
            base.Copy(model);
            this.InvokeViewModelChanged(false);
        }

        public sealed override void InitializeParameterDictionary()
        {
            this.Parameters = new Dictionary<string, Parameter>();
        }
    }
}
