using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Workflow.Activities.Rules;
using System.Xml.Linq;
using Encore.Exception;

namespace Encore.BL.DeviceDefinition.Parser
{
    /// <summary>
    /// Reads the device definitions that ship with the library (DeviceDefinitions.xml). A device is
    /// found by its name, circuit type and one of its modes with that mode attribute.
    /// </summary>
    public static class DeviceDefinitionUtilities
    {
        private const string PRESCRIPTION_KIND = "Rx";
        private const string DEFINITIONS_RESOURCE = "Encore.BL.DeviceDefinition.DeviceDefinitions.xml";

        private static readonly XDocument Definitions = LoadDefinitions();

        /// <summary>
        /// Gets the prescription encoding definition that matches all the attributes given.
        /// </summary>
        /// <param name="encoderType">The encoder asking; the definitions do not depend on it.</param>
        /// <param name="device">The device.</param>
        /// <param name="circuitType">The circuit type.</param>
        /// <param name="mode">The therapy mode.</param>
        /// <param name="modeAttribute">The therapy mode attribute.</param>
        /// <param name="encodingMedia">The media: "SmartCard", "SDCard" or "Modem".</param>
        /// <returns>The encoding definition.</returns>
        public static EncodingDefinition GetEncodingDefinition(Type encoderType, string device, string circuitType, string mode, string modeAttribute, string encodingMedia)
        {
            return GetEncodingDefinition(encoderType, device, circuitType, mode, modeAttribute, encodingMedia, PRESCRIPTION_KIND);
        }

        /// <summary>
        /// Gets the encoding definition of the given kind that matches all the attributes given.
        /// </summary>
        /// <param name="encoderType">The encoder asking; the definitions do not depend on it.</param>
        /// <param name="device">The device.</param>
        /// <param name="circuitType">The circuit type.</param>
        /// <param name="mode">The therapy mode.</param>
        /// <param name="modeAttribute">The therapy mode attribute.</param>
        /// <param name="encodingMedia">The media: "SmartCard", "SDCard" or "Modem".</param>
        /// <param name="kind">The kind of definition: "Rx" for the prescription, or "PatientAlarms".</param>
        /// <returns>The encoding definition.</returns>
        public static EncodingDefinition GetEncodingDefinition(Type encoderType, string device, string circuitType, string mode, string modeAttribute, string encodingMedia, string kind)
        {
            XElement definitionElement = FindDevice(device, circuitType, mode, modeAttribute).Elements("EncodingDefinition")
                .FirstOrDefault(element => (string)element.Attribute("Kind") == kind && ((string)element.Attribute("Media")).Split(' ').Contains(encodingMedia));
            if (definitionElement == null)
            {
                throw new EncoreNetException(string.Format("No {0} encoding definition for device {1}, circuit type {2}, mode {3}, mode attribute {4} and media {5}",
                    kind, device, circuitType, mode, modeAttribute, encodingMedia));
            }

            EncodingDefinition definition = new EncodingDefinition();
            foreach (XElement blockElement in definitionElement.Elements("Block"))
            {
                EncodingBlock block = new EncodingBlock();
                block.Id = (string)blockElement.Attribute("Id");
                block.ContainerType = (string)blockElement.Attribute("ContainerType");
                block.BlockSize = (int)blockElement.Attribute("BlockSize");
                block.ExecutionOrder = (int)blockElement.Attribute("ExecutionOrder");
                block.Settings = new RuleSet();
                foreach (XElement ruleElement in blockElement.Elements("Rule"))
                {
                    Rule rule = new Rule();
                    rule.Condition = (string)ruleElement.Element("If");
                    foreach (XElement action in ruleElement.Elements("Then"))
                    {
                        rule.ThenActions.Add(action.Value);
                    }
                    foreach (XElement action in ruleElement.Elements("Else"))
                    {
                        rule.ElseActions.Add(action.Value);
                    }
                    block.Settings.Rules.Add(rule);
                }
                definition.Blocks.Add(block);
            }
            return definition;
        }

        /// <summary>
        /// Gets the encodings the device supports: media name to encoding family and version.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="circuitType">The circuit type.</param>
        /// <param name="mode">The therapy mode.</param>
        /// <param name="modeAttribute">The therapy mode attribute.</param>
        /// <returns>The encodings; none for a device the definitions do not hold.</returns>
        public static IDictionary<string, KeyValuePair<string, string>> GetSupportedEncodings(string device, string circuitType, string mode, string modeAttribute)
        {
            return FindDevice(device, circuitType, mode, modeAttribute).Elements("Encoding").ToDictionary(
                element => (string)element.Attribute("Media"),
                element => new KeyValuePair<string, string>((string)element.Attribute("Family"), (string)element.Attribute("Version")));
        }

        /// <summary>
        /// Gets the configuration parameters the device supports, by name.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="circuitType">The circuit type.</param>
        /// <param name="mode">The therapy mode.</param>
        /// <param name="modeAttribute">The therapy mode attribute.</param>
        /// <returns>The parameters; none for a device the definitions do not hold.</returns>
        public static IDictionary<string, ConfigurationParamter> GetSupportedConfigurationParameterObjects(string device, string circuitType, string mode, string modeAttribute)
        {
            return FindDevice(device, circuitType, mode, modeAttribute).Elements("ConfigurationParameter").ToDictionary(
                element => (string)element.Attribute("Name"),
                element => new ConfigurationParamter { MajorVersion = (string)element.Attribute("MajorVersion"), MinorVersion = (string)element.Attribute("MinorVersion") });
        }

        private static IEnumerable<XElement> FindDevice(string device, string circuitType, string mode, string modeAttribute)
        {
            return Definitions.Root.Elements("Device").Where(element => (string)element.Attribute("Name") == device
                && (string)element.Attribute("CircuitType") == circuitType
                && element.Elements("Mode").Any(modeElement => (string)modeElement.Attribute("Name") == mode && (string)modeElement.Attribute("Attribute") == modeAttribute)).Take(1);
        }

        private static XDocument LoadDefinitions()
        {
            using (Stream stream = typeof(DeviceDefinitionUtilities).Assembly.GetManifestResourceStream(DEFINITIONS_RESOURCE))
            {
                return XDocument.Load(stream);
            }
        }
    }
}
