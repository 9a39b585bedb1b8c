/*
 * Tests for CffReader on a capability file written fresh for each test. GetBlocks turns resource,
 * transducer and function block sections into block records. GetVariableDefaultValue finds a
 * block's Defaults section and returns one element of a member's value. It first matches the block
 * by index, then falls back to a block whose DD_Item matches and whose profile a capability
 * section marks instantiable, and its status reports both attempts when neither succeeds. The file
 * holds hex and decimal numbers, trailing comments and mixed-case keys, so the tests also pin how
 * the reader trims values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces;
using Xunit;

namespace CommonContracts.Tests
{
    /// <summary>
    /// CffReader on capability (CFF) files the tests write, read through kernel32's INI functions.
    /// </summary>
    public class CffReaderTests : IDisposable
    {
        // A resource block, transducer blocks 1 (good), 2 (bad Profile) and 4 (after a gap), one function block,
        // and the defaults of the function block. Keys and values are written as CFF files carry them:
        // spaces around '=', trailing comments, CRLF line ends, mixed case.
        private const string Cff =
            "// capability file\r\n" +
            "[Device Resource]\r\n" +
            "Manufacturer = 0x001151\r\n" +
            "\r\n" +
            "[VFD 2 Resource Block]\r\n" +
            "Block_Index = 400 // index in the OD\r\n" +
            "DD_Item = 0x80020AF0\r\n" +
            "Profile = 0x0133\r\n" +
            "Profile_Revision = 0x0101\r\n" +
            "Execution_Time = 0x10 ignored\r\n" +
            "Num_Of_Parms = 52\r\n" +
            "\r\n" +
            "[VFD 2 Transducer Block 1]\r\n" +
            "block_index = 0x1F4\r\n" +
            "Profile = 0x8001\r\n" +
            "Num_Of_Parms = 0x20\r\n" +
            "\r\n" +
            "[VFD 2 Transducer Block 2]\r\n" +
            "Block_Index = 600\r\n" +
            "Profile = bad\r\n" +
            "\r\n" +
            "[VFD 2 Transducer Block 4]\r\n" +
            "Block_Index = 800\r\n" +
            "\r\n" +
            "[VFD 2 Function Block 1]\r\n" +
            "Block_Index = 1000\r\n" +
            "DD_Item = 0x800201D0\r\n" +
            "Profile = 0x0108\r\n" +
            "\r\n" +
            "[VFD 2 Function Block 1 Defaults]\r\n" +
            "CHANNEL = 1\r\n" +
            "XD_SCALE = 100,0,1342,1 // EU_100, EU_0, units, decimal\r\n" +
            "\r\n" +
            "[Capability Function Block 1]\r\n" +
            "Profile = 264\r\n" +
            "NumOfInstantiableBlocks = 2\r\n";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory and
        /// file, and Dispose removes them.
        /// </summary>
        private readonly string _dir;
        private readonly string _cffPath;

        public CffReaderTests()
        {
            // A GUID in the name keeps parallel tests and leftover runs from sharing a directory.
            _dir = Path.Combine(Path.GetTempPath(), "cff-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            _cffPath = Path.Combine(_dir, "device.cff");
            File.WriteAllText(_cffPath, Cff);
        }

        public void Dispose()
        {
            // The recursive delete removes the file along with the directory.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Builds an identifier whose key list is the given block element followed by variable 7,
        /// used as both keys; with ValueAccessRes 1000 it names the function block by its
        /// Block_Index.
        /// </summary>
        private static IdedValueItemReferenceIdentifier Rid(ItemTypeEnum blockKeyType, uint blockKey)
        {
            var key = new CompoundKey(new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(blockKeyType, blockKey),
                new ReferenceIdentifierElement(ItemTypeEnum.Variable, 7)
            });
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key);
        }

        [Fact]
        public void GetBlocks_ReadsResourceTransducerAndFunctionBlocks()
        {
            var blocks = new CffReader().GetBlocks(_cffPath).ToList();

            // Transducer 2 does not parse and is skipped; transducer 4 is never reached, since the scan stops at 3.
            Assert.Equal(new uint[] { 400, 500, 1000 }, blocks.Select(b => b.BlockIndex));
            Assert.Equal(new[] { BlockTypeEnum.Resource, BlockTypeEnum.Transducer, BlockTypeEnum.Function }, blocks.Select(b => b.BlockType).ToArray());

            var resource = blocks[0];
            // Hex values keep their full value, "0x10 ignored" reads as 0x10, and the tag is made
            // from the block index, here Block_400.
            Assert.Equal(0x133u, resource.ProfileNumber);
            Assert.Equal(0x80020AF0u, resource.CharRecord.DDItemId);
            Assert.Equal(0x101, resource.CharRecord.ProfileRev);
            Assert.Equal(0x10u, resource.CharRecord.ExecTime);
            Assert.Equal(52, resource.CharRecord.NumOfParams);
            Assert.Equal("Block_400", resource.CharRecord.Tag);

            Assert.Equal(0x8001u, blocks[1].ProfileNumber);
            // 0x20 is 32 parameters.
            Assert.Equal(0x20, blocks[1].CharRecord.NumOfParams);
            Assert.Equal("Block_1000", blocks[2].CharRecord.Tag);
        }

        [Fact]
        public void GetBlocks_MissingFileGivesNoBlocks()
        {
            // A missing file gives an empty sequence rather than an exception.
            Assert.Empty(new CffReader().GetBlocks(Path.Combine(_dir, "missing.cff")));
        }

        /// <summary>
        /// Rows of member, element index, expected success and expected text. XD_SCALE holds
        /// 100,0,1342,1 and is indexed from 1: index 2 gives "0", while index 0 and index 5 find
        /// nothing. A single value such as CHANNEL is returned at index 0, and a member absent from
        /// the Defaults section fails.
        /// </summary>
        [Theory]
        [InlineData("XD_SCALE", 2u, true, "0")]
        [InlineData("CHANNEL", 0u, true, "1")]
        [InlineData("XD_SCALE", 0u, false, "")]
        [InlineData("XD_SCALE", 5u, false, "")]
        [InlineData("NOT_THERE", 1u, false, "")]
        public void GetVariableDefaultValue_BlockFoundByIndex(string member, uint index, bool found, string expected)
        {
            string value;
            var status = new CffReader().GetVariableDefaultValue(_cffPath, Rid(ItemTypeEnum.ValueAccessRes, 1000), member, index, out value);

            Assert.Equal(found, status.IsSuccessful);
            // On failure the out value is the empty string.
            Assert.Equal(expected, value);
        }

        [Fact]
        public void GetVariableDefaultValue_FallsBackToInstantiableBlockByDdItem()
        {
            // No block has index 0x800201D0, so the second attempt matches DD_Item and checks that a capability
            // section with the same profile allows instances. That check reads every section's Profile, so the
            // file must not hold the malformed one.
            File.WriteAllText(_cffPath, Cff.Replace("Profile = bad", "Profile = 0x8002"));
            var rid = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable,
                new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 7) }),
                new CompoundKey(new List<ReferenceIdentifierElement>
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.StaticBlock, 0x800201D0),
                    new ReferenceIdentifierElement(ItemTypeEnum.Variable, 7)
                }));

            string value;
            // Index 1 of XD_SCALE is its first element, 100.
            var status = new CffReader().GetVariableDefaultValue(_cffPath, rid, "XD_SCALE", 1, out value);

            Assert.True(status.IsSuccessful);
            Assert.Equal("100", value);
        }

        [Fact]
        public void GetVariableDefaultValue_MalformedValueGivesFailedStatus()
        {
            // The fallback reads the Profile of every section; "bad" throws inside, and that becomes a failed status.
            var rid = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable,
                new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 7) }),
                new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.StaticBlock, 0x800201D0) }));

            string value;
            var status = new CffReader().GetVariableDefaultValue(_cffPath, rid, "XD_SCALE", 1, out value);

            Assert.False(status.IsSuccessful);
            // The status data is the message text, which starts with the reader's fixed prefix.
            Assert.StartsWith("CFFReader GetVariableDefaultValue exception", (string)status.StatusData);
        }

        [Fact]
        public void GetVariableDefaultValue_MissingFileReportsBothAttempts()
        {
            string value;
            var status = new CffReader().GetVariableDefaultValue(Path.Combine(_dir, "missing.cff"), Rid(ItemTypeEnum.ValueAccessRes, 1000), "CHANNEL", 0, out value);

            Assert.False(status.IsSuccessful);
            // Both the index lookup and the DD_Item fallback fail on the missing file, and each
            // adds a failed inner status.
            Assert.Equal(2, status.InnerStatuses.Count());
            Assert.All(status.InnerStatuses, s => Assert.False(s.IsSuccessful));
            Assert.Equal("", value);
        }
    }
}
