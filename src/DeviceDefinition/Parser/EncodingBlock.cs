using System.Workflow.Activities.Rules;

namespace Encore.BL.DeviceDefinition.Parser
{
    /// <summary>
    /// A block of an encoding definition: a container of bytes and the rules that fill it.
    /// </summary>
    public class EncodingBlock
    {
        /// <summary>
        /// The block's ID; "Rx" blocks run once per prescription and "Output" holds the packet.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// "ByteList" or "ByteArray".
        /// </summary>
        public string ContainerType { get; set; }

        /// <summary>
        /// The size a ByteArray starts with.
        /// </summary>
        public int BlockSize { get; set; }

        /// <summary>
        /// When the block runs, from 1 up.
        /// </summary>
        public int ExecutionOrder { get; set; }

        /// <summary>
        /// The rules that fill the block.
        /// </summary>
        public RuleSet Settings { get; set; }
    }
}
