/*
 * A small untyped list-item holder and enumerations for field data types, field entry kinds,
 * dynamic field groups, screens and job or sample template targets. Except for DynamicFieldType,
 * every enum numbers its members implicitly from zero in declaration order. Reordering a member or
 * inserting one in the middle therefore changes the underlying value of every later member.
 */
using System;

namespace BraveNor.Utilities
{

    public static class Enumerations
    {
        /// <summary>
        /// Holds DisplayValue, UnderlineValue and OriginalObj as untyped, settable properties, with
        /// no checks between them.
        /// </summary>
        public class ItemSourceType
        {
            public object DisplayValue { get; set; }
            public object UnderlineValue { get; set; }

            /// <summary>
            /// Gives DisplayValue only when it is a string; any other type, or null, gives null, so
            /// a DisplayValue of 5 yields a null QName.
            /// </summary>
            public string QName { get { return DisplayValue as string; } }

            public object OriginalObj { get; set; }

        }




        /// <summary>
        /// None is 0, so a default-initialised FieldDataType reads as None.
        /// </summary>
        public enum FieldDataType
        {
            None,
            DateTime,
            Boolean,
            String,
            Int,
            Long,
            Double,
            Decimal,
            SmallInt
        }
        /// <summary>
        /// TextBox is 0 and so is the default value; ReactiveAutoComplete, the last member, is 13.
        /// </summary>
        public enum FieldEntryType
        {
            TextBox,
            DropDown,
            DatePicker,
            CheckBox,
            DateTimePicker,
            CompositeLookup,
            MultiLineTextBox,
            GenericMultiSelect,
            AutoComplete,
            DropDownWithFreeTextOption,
            CompositeLookupWithFreeTextOption,
            TextboxWithFreeTextOption,
            TextboxWithDefaultOption,
            ReactiveAutoComplete
        }

        /// <summary>
        /// Numbered explicitly from 1 to 7, so 0, the value of an unset variable, matches no
        /// member.
        /// </summary>
        public enum DynamicFieldType
        {
            JobCoverPage = 1,
            SampleLogging = 2,
            SampleReceiving = 3,
            SampleReceivingForm = 4,
            SorbyCoalReport = 5,
            SampleDelivery = 6,
            DynamicReportField = 7
        }

        /// <summary>
        /// Implicit values run from 0 to 6 in the order listed.
        /// </summary>
        public enum CreateFromScreen
        {
            JobCoverPage,
            ManageSample,
            ProductionList,
            SampleDataEntry,
            DataManager,
            BatchManager,
            JobManager
        }


        /// <summary>
        /// Implicit values run from Profile at 0 to Job_Physical at 28.
        /// </summary>
        public enum JobFieldTemplateTarget
        {
            Profile,
            Prebook,
            Ship,
            Train,
            Production,
            Adhoc,
            Borecore,
            OilAndPetroleum,
            Bunker,
            Tank,
            Fuel,
            MMT,
            Mineral,
            FWA_Products,
            FWA_Products_FSSAI,
            FWA_Products_BIS,
            FWA_Products_EIC,
            FWA_Products_APEDA,
            PACKAGING_MATERIALS,
            MIN_METAL,
            ENV,
            FoodAndWater,
            WaterAndEnvironment,
            Job_LubeOil, 
            Job_Grease,
            Job_Transformer,
            Job_Coolant,
            Job_GC,
            Job_Physical
           
        }


        /// <summary>
        /// The members cover logging, receiving, receiving-form, edit and delivery targets for many
        /// sample kinds. Values come from position alone, so ShipSampleLogging is 0 and the blank
        /// lines between groups do not affect numbering.
        /// </summary>
        public enum SampleFieldTemplateTargetSampleLogging
        {
            ShipSampleLogging,
            TrainSampleLogging,
            ProductionSampleLogging,
            AdhocSampleLogging,
            BorecoreSampleLogging,

            /// <summary>
            /// Continues the count from the block above, so ShipSampleReceiving is 5.
            /// </summary>
            ShipSampleReceiving,
            TrainSampleReceiving,
            ProductionSampleReceiving,
            AdhocSampleReceiving,
            BorecoreSampleReceiving,
            BunkerSampleReceiving,
            TankSampleReceiving,
            FuelSampleReceiving,

            ShipSampleReceivingForm,
            TrainSampleReceivingForm,
            ProductionSampleReceivingForm,
            AdhocSampleReceivingForm,
            BorecoreSampleReceivingForm,
            BunkerSampleReceivingForm,
            TankSampleReceivingForm,
            FuelSampleReceivingForm,

            OilAndPetroleumSampleLogging,
            OilAndPetroleumSampleEdit,
            OilAndPetroleumSampleReceiving,
            OilAndPetroleumSampleReceivingForm,
            OilAndPetroleumSampleDelivery,
            MMTLogging,
            MMTSampleEdit,
            MMTSampleReceiving,
            MMTSampleReceivingForm,
            MineralLogging,
            MineralSampleEdit,
            MineralSampleReceiving,
            MineralSampleReceivingForm,
            BunkerSampleLogging,
            BunkerSampleEdit,
            TankSampleLogging,
            TankSampleEdit,
            FuelSampleLogging,
            FuelSampleEdit,
            FWA_ProductsSampleLogging,
            FWA_ProductsSampleReceiving,
            FWA_ProductsSampleReceivingForm,
            FWA_ProductsSampleEdit,
            FWA_Products_FSSAISampleLogging,
            FWA_Products_FSSAISampleReceiving,
            FWA_Products_FSSAISampleReceivingForm,
            FWA_Products_FSSAISampleEdit,
            FWA_Products_BISSampleLogging,
            FWA_Products_BISSampleReceiving,
            FWA_Products_BISSampleReceivingForm,
            FWA_Products_BISSampleEdit,
            FWA_Products_EICSampleLogging,
            FWA_Products_EICSampleReceiving,
            FWA_Products_EICSampleReceivingForm,
            FWA_Products_EICSampleEdit,
            FWA_Products_APEDASampleLogging,
            FWA_Products_APEDASampleReceiving,
            FWA_Products_APEDASampleReceivingForm,
            FWA_Products_APEDASampleEdit,
            PACKAGING_MATERIALSSampleLogging,
            PACKAGING_MATERIALSSampleReceiving,
            PACKAGING_MATERIALSSampleReceivingForm,
            PACKAGING_MATERIALSSampleEdit,
            MIN_METALSampleLogging,
            MIN_METALSampleReceiving,
            MIN_METALSampleReceivingForm,
            MIN_METALSampleEdit,
            ENVSampleLogging,
            ENVSampleReceiving,
            ENVSampleReceivingForm,
            ENVSampleEdit,
            FoodAndWaterSampleLogging,
            FoodAndWaterSampleReceiving,
            FoodAndWaterSampleReceivingForm,
            FoodAndWaterSampleEdit,
            WaterAndEnvironmentSampleLogging,
            WaterAndEnvironmentSampleReceiving,
            WaterAndEnvironmentSampleReceivingForm,
            WaterAndEnvironmentSampleEdit,

            FWA_ProductsDelivery,
            FWA_Products_FSSAIDelivery,
            FWA_Products_BISDelivery,
            FWA_Products_EICDelivery,
            FWA_Products_APEDADelivery,
            PACKAGING_MATERIALSDelivery,
            MIN_METALDelivery,
            ENVDelivery,
            FoodAndWaterSampleDelivery,
            WaterAndEnvironmentDelivery,
            /// <summary>
            /// These edit members sit at the end, after the delivery members. A member added after
            /// them leaves every earlier value unchanged, while one inserted higher up shifts the
            /// values below it.
            /// </summary>
            AdHocSampleEdit,
            ProductionSampleEdit,
            ShipSampleEdit,
            TrainSampleEdit

        }

    }
}
