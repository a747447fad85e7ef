using System.Collections.Generic;
using System.Text;
using Encore.DataContainers.Prescription;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Activities.Rules;
using Encore.BL.Interface;
using System.Reflection;
using Encore.BL.DeviceDefinition.Parser;
using Encore.MediaController.Common;
using Encore.Logger;
using Encore.Exception;

namespace Encore.BL.Encoder
{
    /// <summary>
    /// This class is called from the Rules WF instance that creates the WCF prescription using C# code to enable encoding 
    /// of the common container to the payload for the WCF prescription
    /// The WCF prescription is loaded into memory using the DataContainers.Prescription.DeviceRxData object created in the DeviceRxDecoderEncoderRuleHandler.
    /// Then rules that make up each container and the overall encoding are loaded using XAMLMemberFactory
    /// Then for each container the settings are encoded into a dynamic array or list using the rules that make up that container.
    /// The containers that are populated then serve as an output that can be returned back to the calling client.
    /// </summary>
    class DeviceRxAlarmEncoder : DeviceRxEncoderRuleHandler
    {

        public DeviceRxAlarmEncoder()
        {
        }

        /// <summary>
        /// Method receives DPCContracts.Prescription.DeviceRxData object to encode settings into the WCF prescription common container
        /// </summary>
        /// <param name="prescription"></param>
        /// <param name="transportMedia"></param>
        /// <returns></returns>
        public byte[] EncodeRxAlarms(DeviceRxData prescription, MCTransportTypes transportMedia)
        {
            // The encoder keeps state (the dictionaries grow, and Add throws on a repeated block
            // id), so each instance encodes only one prescription.
            this.DeviceRxData = prescription;
            this.TransportMedia = transportMedia;
            string encodingMedia = transportMedia.ToString();            
            string encodingMode = string.Empty;
            // The transport names are mapped to the media id used in the device definition.
            // MemoryCard is looked up as SDCard. Only a modem sets EncodeToModem, which enables
            // the per-rule byte swap.
            switch (encodingMedia)
            {   
                // Transports do not match media type so when we get to the device definition pick the proper encoding media type by ID
                case "SmartCard":
                    encodingMode = encodingMedia;
                    break;
                case "MemoryCard":
                    encodingMode = "SDCard";
                    break;
                case "Modem":
                    encodingMode = encodingMedia;
                    EncodeToModem = true;
                    break;
                default:
                    {
                        throw new EncoreNetException("Encoding prescripion for " + encodingMedia + " is not supported", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                    }
            }

            //add or override the encoding option for the erase-prescription feature
            foreach (Dictionary<string, DeviceRxSetting> rxSettings in DeviceRxData.DeviceRxSettings)
            {
                // Any incoming ErasePrescription value is replaced. As in DeviceRxEncoder, it is 1
                // when the prescription should be erased after delivery and 0 otherwise.
                if (rxSettings.ContainsKey("ErasePrescription"))
                {
                    rxSettings.Remove("ErasePrescription");
                }

                DeviceRxSetting eraseSetting = new DeviceRxSetting("ErasePrescription", typeof(int), System.Convert.ToInt32(DeviceRxData.EraseAfterDelivery));
                rxSettings.Add(eraseSetting.ID, eraseSetting);
            }

            //////////////////////////////////////////////
            // Get the order of the blocks that we need to 
            // process for the layout needed.
            string device = DeviceRxData.Device;
            string circuit = DeviceRxData.CircuitType;
            // The layout is chosen from the first prescription's Mode and ModeAttribute. Both must
            // exist and be strings, or this throws.
            string mode = (string)DeviceRxData.DeviceRxSettings[0]["Mode"].CurrentValue;
            string modeAttribute = (string)DeviceRxData.DeviceRxSettings[0]["ModeAttribute"].CurrentValue;
            EncodingDefinition definition = DeviceDefinitionUtilities.GetEncodingDefinition(this.GetType(), device, circuit, mode, modeAttribute, encodingMode, "PatientAlarms");
            
            // Add the encoding blocks to a list in ascending order and pass in so the encoding occurs in the correct order
            List<EncodingBlock> orderedEncodingBlocks = new List<EncodingBlock>();
            // Blocks run in ExecutionOrder from 1 to the block count. A block whose order is
            // outside that range is never run, and blocks that share an order run in list order.
            for (int executionOrder = 1; executionOrder <= definition.Blocks.Count; executionOrder++)
            {
                foreach (EncodingBlock block in definition.Blocks)
                {
                    if (block.ExecutionOrder == executionOrder)
                    {
                        orderedEncodingBlocks.Add(block);
                    }
                }
            }

            // Setup the rules system
            RuleValidation EncodingDataValidation = new RuleValidation(typeof(DeviceRxAlarmEncoder), null);
            RuleExecution EncodingExecution = new RuleExecution(EncodingDataValidation, this);

            // Work on each container & replace the setting values
            foreach (EncodingBlock block in orderedEncodingBlocks)
            {
                this.CurrentContainerType = block.ContainerType;
                if (block.ContainerType == "ByteList")
                {
                    // The rules run against the first prescription only, because
                    // OrdinalNumberOfRxProcessed is reset to 0 for every block.
                    this.OrdinalNumberOfRxProcessed = 0;
                    IList<byte> initializedlist = new List<byte>();
                    this.CurrentList = initializedlist;
                    this.SettingsByteLists.Add(block.Id, initializedlist);

                    block.Settings.Execute(EncodingExecution);
                   
                }
                else if (block.ContainerType == "ByteArray")
                {
                    // Need to make the initialized list based on the size of the array as the only way the rule engine handles this is the max index. We want all the zeros too.
                    this.OrdinalNumberOfRxProcessed = 0;
                    IList<byte> initializedlist = this.GetDefaultList(block.BlockSize);
                    this.CurrentArray = initializedlist;
                    this.SettingsByteArrays.Add(block.Id, initializedlist);

                    block.Settings.Execute(EncodingExecution);
                    
                }
                else
                {
                    throw new EncoreNetException("An undefined container type was specified in the device definition for " + DeviceRxData.Device, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

            }
            
            // The definition must produce a ByteArray block with id Output. The cast relies on
            // arrays being created as List<byte> by GetDefaultList.
            return ((List<byte>)this.SettingsByteArrays["Output"]).ToArray();
        }
    }
}
