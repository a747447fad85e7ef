using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Workflow.Activities.Rules;
using Encore.BL.DeviceDefinition.Parser;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.Logger;
using Encore.MediaController.Common;
using Encore.Utilities;
namespace Encore.BL.Encoder
{
	/// <summary>
	/// Turns the EncodingDefinition into the delivery packet
	/// </summary>
	internal class DeviceRxEncoder : DeviceRxEncoderRuleHandler
	{
		/// <summary>
		/// Encodes the prescription passed
		/// </summary>
		/// <param name="prescription">Prescription to encode</param>
		/// <param name="transportMedia">Transport media to encode for</param>
		/// <returns>Returns the prescription packet (or SmartCard serialized binary data).</returns>
		public byte[] EncodePrescription(DeviceRxData prescription, MCTransportTypes transportMedia)
		{
			// Stored on the instance because the rule sets run against this object and read these
			// properties when they execute.
			DeviceRxData = prescription;
			TransportMedia = transportMedia;

			string tmpString;
			string device = DeviceRxData.Device;
			string circuitType = DeviceRxData.CircuitType;
			// Mode and ModeAttribute are read from the first setting set, so the prescription
			// needs at least one entry holding both keys, or this throws.
			string mode = (string)DeviceRxData.DeviceRxSettings[0]["Mode"].CurrentValue;
			string modeAttribute = (string)DeviceRxData.DeviceRxSettings[0]["ModeAttribute"].CurrentValue;
			string encodingMedia = transportMedia.ToString();
			string encodingMode = String.Empty;

			// MemoryCard and SleepMapper share the "SDCard" encoding definitions. Any other media
			// throws before any setting is changed.
			switch (encodingMedia)
			{
				case "SmartCard":
					encodingMode = encodingMedia;
					break;
				case "MemoryCard":
				case "SleepMapper":
					encodingMode = "SDCard";
					break;
				case "Modem":
					encodingMode = encodingMedia;
					EncodeToModem = true;
					break;
				default:
					throw new EncoreNetException("Encoding prescripion for " + encodingMedia + " is not supported", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
			}

			// Runs for every setting set. Removing the key first lets a second call on the same
			// prescription add it again without a duplicate-key exception.
			foreach (Dictionary<string, DeviceRxSetting> rxSettingElement in DeviceRxData.DeviceRxSettings)
			{
				if (rxSettingElement.ContainsKey("ErasePrescription")) rxSettingElement.Remove("ErasePrescription");
				// EraseAfterDelivery is stored as 0 or 1 so the rules can encode it like any other
				// integer setting.
				DeviceRxSetting eraseRxSetting = new DeviceRxSetting("ErasePrescription", typeof(int), Convert.ToInt32(DeviceRxData.EraseAfterDelivery));
				rxSettingElement.Add(eraseRxSetting.ID, eraseRxSetting);
			}

			// Find the encoding definition object that matches ALL attributes given.
			EncodingDefinition encodingDefinition = DeviceDefinitionUtilities.GetEncodingDefinition(GetType(), device, circuitType, mode, modeAttribute, encodingMode);

			// Build up the execution list of blocks
			List<EncodingBlock> blockList = new List<EncodingBlock>();
			// Orders blocks by ExecutionOrder, from 1 up to the block count. A block whose order
			// is 0, negative or above the count is never added, and blocks that share an order run
			// in definition order.
			for (int executionOrder = 1; executionOrder <= encodingDefinition.Blocks.Count; executionOrder++)
			{
				foreach (EncodingBlock block in encodingDefinition.Blocks)
				{
					if (block.ExecutionOrder == executionOrder)
					{
						blockList.Add(block);
					}
				}
			}
			//Initialize the encoding engine
			RuleValidation validation = new RuleValidation(typeof(DeviceRxEncoder), null);
			{
				// One RuleExecution is shared by every block, so each rule set sees the state the
				// earlier blocks left on this instance.
				RuleExecution ruleExecution = new RuleExecution(validation, this);
				try
				{
					foreach (EncodingBlock block in blockList)
					{
						// We need to access this string both internally, as well as with reflection
						// from the rule engine
						CurrentContainerType = block.ContainerType;

						// The "Rx" block runs once for each setting set, and
						// OrdinalNumberOfRxProcessed picks which set the rules read. The counter
						// is only reset by the non-Rx branches, so the Rx block relies on starting
						// from a zero counter.
						if (block.Id == "Rx" && DeviceRxData.DeviceRxSettings[0].Count > 0 && block.ContainerType == "ByteList")
						{
							// This is information used to keep track of which setting we are encoding, particular in the case where there are multiple settings in a block
							// It is not needed if there is only a single setting in a block
							for (int i = 0; i < prescription.DeviceRxSettings.Count; i++)
							{
								// The definition is looked up again for each set because each set
								// can have its own mode. In this branch the result is not used by
								// the code shown here.
								mode = (string)DeviceRxData.DeviceRxSettings[OrdinalNumberOfRxProcessed]["Mode"].CurrentValue;
								modeAttribute = (string)DeviceRxData.DeviceRxSettings[OrdinalNumberOfRxProcessed]["ModeAttribute"].CurrentValue;
								encodingDefinition = DeviceDefinitionUtilities.GetEncodingDefinition(GetType(), device, circuitType, mode, modeAttribute, encodingMode);
								// Since each setting backing store needs to be initialized to the appropriate value,
								// we create the backing store for each setting container.
								List<byte> currentList = new List<byte>();
								CurrentList = currentList;
								// Each setting set gets its own list, appended in processing
								// order, so the position in RXByteLists matches the ordinal of the
								// set.
								RXByteLists.Add(CurrentList);
								// Run through the ruleset for the settings to build up the encoding
								block.Settings.Execute(ruleExecution);
								OrdinalNumberOfRxProcessed++;
							}
						}
						else if (block.Id == "Rx" && DeviceRxData.DeviceRxSettings[0].Count > 0 && block.ContainerType == "ByteArray")
						{
							// Same loop as the ByteList case, but each set gets a fixed-size
							// buffer.
							for (int i = 0; i < prescription.DeviceRxSettings.Count; i++)
							{
								mode = (string)DeviceRxData.DeviceRxSettings[OrdinalNumberOfRxProcessed]["Mode"].CurrentValue;
								modeAttribute = (string)DeviceRxData.DeviceRxSettings[OrdinalNumberOfRxProcessed]["ModeAttribute"].CurrentValue;
								encodingDefinition = DeviceDefinitionUtilities.GetEncodingDefinition(GetType(), device, circuitType, mode, modeAttribute, encodingMode);
								// The size comes from the first block of the definition matched to
								// this set's mode, not from the block being executed.
								IList<byte> currentList = GetDefaultList(encodingDefinition.Blocks[0].BlockSize);
								CurrentArray = currentList;
								RXByteArrays.Add(currentList);

								// Run through the ruleset for the settings to build up the encoding
								block.Settings.Execute(ruleExecution);
								OrdinalNumberOfRxProcessed++;
							}
						}
						else if (block.ContainerType == "ByteList")
						{
							// Every non-Rx block starts with the ordinal at zero, so rules in
							// these blocks read the first setting set.
							OrdinalNumberOfRxProcessed = 0;
							// Since each container needs to be initialized to the appropriate value,
							// we create the backing store for the container
							List<byte> currentList = new List<byte>();
							CurrentList = currentList;
							// Keyed by block Id. A second block with the same Id throws
							// ArgumentException.
							SettingsByteLists.Add(block.Id, currentList);

							// Run through the ruleset for the settings to build up the encoding
							block.Settings.Execute(ruleExecution);
						}
						else if (block.ContainerType == "ByteArray")
						{
							OrdinalNumberOfRxProcessed = 0;
							// The array is pre-sized to BlockSize, so rules write into fixed
							// offsets instead of appending.
							IList<byte> currentList = GetDefaultList(block.BlockSize);
							CurrentArray = currentList;
							SettingsByteArrays.Add(block.Id, currentList);

							// Run through the ruleset for the settings to build up the encoding
							block.Settings.Execute(ruleExecution);
						}
						else
						{
							throw new Encore.Exception.EncoreNetException("An undefined container type was specified in the device definition for " +
																	DeviceRxData.Device, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
						}
					}
				}
				catch (RuleSetValidationException ex)
				{
					Log.LogError("Error running encoding rules.", ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
					// validation.Errors holds the details of the rule failure. Each one is logged
					// before the exception is rethrown unchanged.
					foreach (System.Workflow.ComponentModel.Compiler.ValidationError error in validation.Errors)
					{
						tmpString = "Error Number: {0}, Error Text: {1}, Failed Property: {2}";
						tmpString = String.Format(tmpString, error.ErrorNumber.ToString(), error.ErrorText, error.PropertyName);
						Log.LogError(tmpString, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
					}
					throw;
				}
				// The definition must contain a ByteArray block with Id "Output", or this throws
				// KeyNotFoundException.
				return SettingsByteArrays["Output"].ToArray();
			}
		}
	}
}
