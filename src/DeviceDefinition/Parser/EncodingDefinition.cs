using System.Collections.Generic;

namespace Encore.BL.DeviceDefinition.Parser
{
    /// <summary>
    /// How a device's settings are encoded for one media: the blocks that build the packet.
    /// </summary>
    public class EncodingDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingDefinition"/> class with no blocks.
        /// </summary>
        public EncodingDefinition()
        {
            Blocks = new List<EncodingBlock>();
        }

        /// <summary>
        /// The blocks, in the order the definition gives them.
        /// </summary>
        public IList<EncodingBlock> Blocks { get; private set; }
    }
}
