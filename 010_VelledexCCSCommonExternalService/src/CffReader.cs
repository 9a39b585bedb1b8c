/*
 * Reads an INI-style CFF file through IniFile and turns its block sections into BlockInfo records
 * held by a BlockInfoManager, and also looks up default values of named members in "<section>
 * Defaults" sections. GetBlocks loads the file and calls ParseBlocks, which parses the resource
 * block and then the numbered transducer and function sections. For each section ParseBlock picks
 * the block type from the section name, reads Block_Index, and gets the remaining fields from
 * ParseCharRec. The _iniFile field is shared state: only GetBlocks and GetVariableDefaultValue set
 * it, and every other reading method goes through it. Numbers are read as decimal or 0x-prefixed
 * hex, after cutting the raw value at the first '/', tab or (mostly) space.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    using Status = Velledex.CCS.Common.Status.Status;

    public class CffReader
    {
        /// <summary>
        /// Created once per reader and never cleared, so blocks registered by one GetBlocks call
        /// are still there after the next one, and GetBlocks returns all of them together.
        /// </summary>
        private readonly BlockInfoManager _blockInfoManager;
        /// <summary>
        /// Null until GetBlocks is given a non-null path or GetVariableDefaultValue runs.
        /// ParseBlocks, ParseBlock and ParseCharRec are public and read through this field, so one
        /// of those two methods must be called first.
        /// </summary>
        private IniFile _iniFile;

        public CffReader()
        {
            _blockInfoManager = new BlockInfoManager();
        }

        public IEnumerable<BlockInfo> GetBlocks(string cffPathName)
        {
            // A null path skips loading and parsing, and the call just returns whatever blocks the
            // manager already holds.
            if (cffPathName != null)
            {
                _iniFile = new IniFile(cffPathName);
                ParseBlocks();
            }

            return _blockInfoManager.Blocks;
        }

        public int ParseBlocks()
        {
            uint i = 0;
            string blockSection;
            BlockInfo resourceBlock;
            // A failed resource block ends the whole parse with its nonzero code, before any
            // transducer or function block is registered.
            var result = ParseBlock("VFD 2 Resource Block", out resourceBlock);
            if (result != 0)
            {
                return result;
            }

            //Create Resource Block Info Instance 
            resourceBlock.CharRecord.Tag = string.Format("Block_{0}", resourceBlock.BlockIndex);
            // The tag set just above replaces any Block_Tag read from the file, so a block with
            // index 5 is always registered as "Block_5".
            _blockInfoManager.CreateBlockInformationInstance(resourceBlock.BlockIndex, resourceBlock.BlockType,
                                                             resourceBlock.ProfileNumber, resourceBlock.CharRecord);

            i = 1;
            while (true)
            {
                //keep track of section in the cff file for Block_Index
                blockSection = "VFD 2 Transducer Block " + i.ToString("######");

                // The scan walks sections 1, 2, 3 and so on, and it stops at the first number
                // whose section has no Block_Index. A gap in the numbering therefore hides every
                // later transducer section.
                var doesKeyExist = _iniFile.KeyExists("Block_Index", blockSection);
                if (!doesKeyExist)
                {
                    break;
                }

                //Create block info by parsing TB
                BlockInfo tBlock;
                result = ParseBlock(blockSection, out tBlock);

                // A transducer section that fails to parse is skipped, not fatal. The loop still
                // moves on to the next number.
                if (result == 0)
                {
                    //Create Transducer Block Info Instance
                    tBlock.CharRecord.Tag = tBlock.CharRecord.Tag = string.Format("Block_{0}", tBlock.BlockIndex);
                    _blockInfoManager.CreateBlockInformationInstance(tBlock.BlockIndex, tBlock.BlockType,
                                                                 tBlock.ProfileNumber, tBlock.CharRecord);
                }
                //Move to next block
                i++;
            }

            i = 1;
            while (true)
            {
                //keep track of section in the cff file for Block_Index
                blockSection = "VFD 2 Function Block " + i.ToString("######");

                // Same numbered walk as the transducer loop. "######" formats 1 as "1", so the
                // first section looked for is "VFD 2 Function Block 1".
                var doesKeyExist = _iniFile.KeyExists("Block_Index", blockSection);
                if (!doesKeyExist)
                {
                    break;
                }

                //Create block info by parsing FB
                BlockInfo functionBlock;
                result = ParseBlock(blockSection, out functionBlock);

                if (result == 0)
                {
                    //Create Function Block Info Instance
                    functionBlock.CharRecord.Tag = string.Format("Block_{0}", functionBlock.BlockIndex);
                    _blockInfoManager.CreateBlockInformationInstance(functionBlock.BlockIndex, functionBlock.BlockType,
                                                                 functionBlock.ProfileNumber, functionBlock.CharRecord);
                }
                //Move to next block
                i++;
            }

            // Returns 0 even when some transducer or function sections failed. Only a resource
            // block failure yields a nonzero result.
            return 0;
        }



        public int ParseBlock(string cffSection, out BlockInfo blockInfo)
        {
            var status = 0;
            var blockType = default(BlockTypeEnum);
            uint blockIndex = 0;
            CharacteristicsRecord blockCharRec;
            blockInfo = null;

            // The tests run in order, so a name containing both "Resource" and another keyword is
            // classed as Resource. A name with none of the keywords keeps the default type and is
            // rejected further down.
            if (cffSection.Contains("Resource"))
            {
                blockType = BlockTypeEnum.Resource;
            }
            else if (cffSection.Contains("Function"))
            {
                blockType = BlockTypeEnum.FB;
            }
            else if (cffSection.Contains("Transducer"))
            {
                blockType = BlockTypeEnum.TB;
            }

            //Get Block Index
            if (GetBlockIndex(cffSection, out blockIndex) == false)
            {
                Console.WriteLine("Unable to find the block index value for cff section {0}", cffSection);
                // Return codes seen by ParseBlocks: 3 means no Block_Index, 1 comes from
                // ParseCharRec or from the BlockInfo constructor throwing, 2 means an unclassified
                // section name, and 0 means success.
                return 3;
            }


            //Get the Char Rec from cff for resource block
            status = ParseCharRec(cffSection, out blockCharRec);
            if (status != 0)
            {
                return status;
            }

            //Create Static Block
            try
            {
                // This check comes after the index and characteristics are parsed, so an
                // unclassified section still goes through the full ParseCharRec read before it is
                // rejected.
                if (blockType == default(BlockTypeEnum))
                {
                    // The masked value is the profile with bit 15 cleared. For example, 0x8105
                    // prints as 33029 and the masked value as 261.
                    Console.WriteLine("Error creating block - {0} - {1} - Profile [{2}] - WithMask [{3}]", blockIndex, blockType,
                                      blockCharRec.Profile, blockCharRec.Profile & 0x7FFF);
                    return 2;
                }

                // The parsed Profile serves both as the block's profile number and inside the
                // characteristics record that goes with it.
                blockInfo = new BlockInfo(blockIndex, blockType, blockCharRec.Profile, blockCharRec);
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error creating block - {0} - {1} - Profile [{2}] - {3}{4}", blockIndex, blockType, blockCharRec.Profile, Environment.NewLine,
                                  exception);
                status = 1;
            }
            return status;
        }

        /// <summary>
        /// Cuts at the first '/' or tab but keeps spaces, so a comma list like "1, 2, 3 // note"
        /// becomes "1, 2, 3".
        /// </summary>
        public string RemoveComments(string sInput)
        {
            return Remove(sInput, '/', '\t');
        }

        private string CutAtCommentOrSpace(string input)
        {
            // Also cuts at a space, so "0x1A // note" becomes "0x1A" and a multi-word value keeps
            // only its first word.
            return Remove(input, '/', '\t', ' ');
        }

        private string Remove(string input, params char[] toRemove)
        {
            string result;
            // Returns the text before the first matching character, trimmed. When no character
            // matches, the input comes back unchanged and untrimmed. A value that starts with one
            // of the characters comes back empty.
            var index = input.IndexOfAny(toRemove);
            if (index != -1)
            {
                result = input.Substring(0, index);
                result = result.Trim();
            }
            else
            {
                result = input;
            }
            return result;
        }


        public int ParseCharRec(string cffSection, out CharacteristicsRecord blockCharRec)
        {
            var status = 0;

            string keyValue;
            // Fields whose key is missing or empty keep the defaults of a fresh
            // CharacteristicsRecord.
            blockCharRec = new CharacteristicsRecord();

            try
            {
                //Read the DD Item
                keyValue = _iniFile.Read("DD_Item", cffSection);
                if (keyValue != "")
                {
                    // DD_Item is always read as base 16, with or without a 0x prefix, so "8000"
                    // gives 32768 here.
                    blockCharRec.DDItemId = Convert.ToUInt32((CutAtCommentOrSpace(keyValue)), 16);
                }

                // Read the Profile
                keyValue = _iniFile.Read("Profile", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    // An 'x' anywhere in the value selects hex, and the first two characters are
                    // then dropped as the prefix. For example, "0x0105" becomes "0105", which is
                    // 261, and "261" is read as decimal 261.
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.Profile = UInt16.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                            NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.Profile = Convert.ToUInt16(CutAtCommentOrSpace(keyValue));
                    }
                }

                // Read the Profile Revision
                keyValue = _iniFile.Read("Profile_Revision", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.ProfileRev = UInt16.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                               NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.ProfileRev = Convert.ToUInt16((CutAtCommentOrSpace(keyValue)));
                    }
                }

                //Read the Execution time
                keyValue = _iniFile.Read("Execution_Time", cffSection);
                if (keyValue != "")
                {
                    // Unlike the other keys, Execution_Time is not cut at '/'. Tabs become spaces
                    // and only the first space-separated token is used, so "0x10 ms" gives 16. A
                    // value with a leading space yields an empty first token, which fails to
                    // convert.
                    keyValue = keyValue.Replace('\t', ' ');
                    string[] splitted_communication = keyValue.Split(new[] {' '});
                    if (splitted_communication[0].Contains("x") || splitted_communication[0].Contains("X"))
                    {
                        var hexValue = splitted_communication[0].Substring(2, splitted_communication[0].Length - 2);
                        blockCharRec.ExecTime = UInt32.Parse(hexValue, NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.ExecTime = Convert.ToUInt32(splitted_communication[0]);
                    }
                }

                // Read the Period Of Execution
                keyValue = _iniFile.Read("Period_Of_Execution", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.PeriodOfExec = UInt32.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                                 NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.PeriodOfExec = Convert.ToUInt32(CutAtCommentOrSpace(keyValue));
                    }
                }

                // Read the Next block to execute
                keyValue = _iniFile.Read("Next_Block_To_Execute", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.NextFB = UInt16.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                           NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.NextFB = Convert.ToUInt16((CutAtCommentOrSpace(keyValue)));
                    }
                }


                // Read the BlockTag
                keyValue = _iniFile.Read("Block_Tag", cffSection);
                // The tag keeps only its first word. ParseBlocks later overwrites it with
                // "Block_<index>".
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    blockCharRec.Tag = keyValue;
                }

                // Read the Number of parameters
                keyValue = _iniFile.Read("Num_Of_Parms", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.NumOfParams = UInt16.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                                NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.NumOfParams = Convert.ToUInt16(CutAtCommentOrSpace(keyValue));
                    }
                }


                // Read the ViewIndex 
                keyValue = _iniFile.Read("Views_Index", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.ViewIndex = UInt16.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                              NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.ViewIndex = Convert.ToUInt16(CutAtCommentOrSpace(keyValue));
                    }
                }

                // Read number of view3
                keyValue = _iniFile.Read("Number_View_3", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.NumOfView3 = Byte.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                             NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        // Byte conversion throws for values above 255, for example "300". That
                        // lands in the catch below like any other parse error.
                        blockCharRec.NumOfView3 = Convert.ToByte(CutAtCommentOrSpace(keyValue));
                    }
                }

                // Read number of view4
                keyValue = _iniFile.Read("Number_View_4", cffSection);
                if (keyValue != "")
                {
                    keyValue = CutAtCommentOrSpace(keyValue);
                    if (keyValue.Contains("x") || keyValue.Contains("X"))
                    {
                        blockCharRec.NumOfView4 = Byte.Parse(keyValue.Substring(2, keyValue.Length - 2),
                                                             NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        blockCharRec.NumOfView4 = Convert.ToByte((CutAtCommentOrSpace(keyValue)));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ParseCharRec - {0} - {1}{2}", cffSection, Environment.NewLine, e);
                // Any failure discards the whole record, including fields already read, and
                // returns status 1 instead of a partial result.
                blockCharRec = null;
                status = 1;
            }

            return status;
        }

        // Return  Collection contain the list of section name
        private IEnumerable<string> GetSectionNames()
        {
            // The section names come back as one string separated by NUL characters, which is what
            // splitting on a one-element array of default chars does. Removing the empty pieces
            // drops those left by trailing separators.
            var sec = _iniFile.GetAllSectionNames().Split(new char[1]).ToList();
            sec.RemoveAll(
                s => s == string.Empty
                );
            return sec;
        }

        private bool GetBlockIndex(string cffSection, out uint blockIndex)
        {
            var blockIndexFound = false;

            if (_iniFile.KeyExists("Block_Index", cffSection))
            {
                var keyValue = _iniFile.Read("Block_Index", cffSection);
                // A missing key returns false with index 0, but a key that is present and
                // malformed throws from the conversion.
                blockIndex = convertHexaDecimalorDecimalToUint(CutAtCommentOrSpace(keyValue));
                blockIndexFound = true;
            }
            else
            {
                blockIndex = 0;
            }


            return blockIndexFound;
        }

        private bool GetDDItemNumber(string cffSection, out uint ddItemValue)
        {
            ddItemValue = 0;

            if (_iniFile.KeyExists("DD_Item", cffSection))
            {
                var keyValue = _iniFile.Read("DD_Item", cffSection);
                // Here an unprefixed DD_Item is read as decimal, whereas ParseCharRec always reads
                // DD_Item as hex. "8000" gives 8000 here.
                ddItemValue = convertHexaDecimalorDecimalToUint(CutAtCommentOrSpace(keyValue));
                return true;
            }

            return false;
        }

        private bool GetProfileValue(string cffSection, out uint profileValue)
        {
            profileValue = 0;
            bool profilePresent;

            if (_iniFile.KeyExists("Profile", cffSection))
            {
                var keyValue = _iniFile.Read("Profile", cffSection);
                profileValue = convertHexaDecimalorDecimalToUint(CutAtCommentOrSpace(keyValue));
                profilePresent = true;
            }
            else
            {
                profileValue = 0;
                profilePresent = false;
            }
            return profilePresent;
        }

        /// <summary>
        /// Only a leading "0x" or "0X" selects hex. For example, "0x1A" and "26" both give 26.
        /// Negative, non-numeric or empty input makes uint.Parse throw.
        /// </summary>
        private uint convertHexaDecimalorDecimalToUint(string inputvalue)
        {
            uint resultUint;
            var trimmedValue = inputvalue.Trim();
            if ((trimmedValue.StartsWith("0x")) || trimmedValue.StartsWith("0X"))
            {
                resultUint = uint.Parse(trimmedValue.Substring(2), NumberStyles.AllowHexSpecifier);
            }
            else
            {
                resultUint = uint.Parse(trimmedValue);
            }
            return resultUint;
        }

        /// <summary>
        /// A section counts as instantiable when it has both Block_Index and Profile, and some
        /// other section with the same numeric Profile has NumOfInstantiableBlocks above 0. For
        /// example, Profile 0x0105 in this section matches Profile 261 elsewhere.
        /// </summary>
        private bool IsInstantiableBlock(string cffSection)
        {
            uint profileValue;

            if (!_iniFile.KeyExists("Block_Index", cffSection))
            {
                return false;
            }

            if (!GetProfileValue(cffSection, out profileValue))
            {
                return false;
            }

            // Reads the Profile of every other section in the file, so a malformed Profile value
            // anywhere makes this method throw.
            foreach (var currentCffSection in GetSectionNames())
            {
                if (currentCffSection == cffSection)
                {
                    continue;
                }

                uint value;
                if (GetProfileValue(currentCffSection, out value) && value == profileValue)
                {
                    if (_iniFile.KeyExists("NumOfInstantiableBlocks", currentCffSection))
                    {
                        var numberOfInstantiableBlocks = _iniFile.Read("NumOfInstantiableBlocks", currentCffSection);
                        if (convertHexaDecimalorDecimalToUint(CutAtCommentOrSpace(numberOfInstantiableBlocks)) > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the ItemId of the first ValueAccessRes element in the key and returns the first
        /// section, in file order, whose Block_Index equals it. Sections without Block_Index are
        /// passed over.
        /// </summary>
        private Status GetStaticSectionForDDItem(IdedValueItemReferenceIdentifier paramRid, out string cffSection)
        {
            cffSection = string.Empty;
            var paramfound = false;
            uint paramIndex = 0;
            uint sectionBlockIndex = 0;

            foreach (var referenceIdentifierElement in paramRid.ValueAccessKey.KeyElements)
            {
                if (referenceIdentifierElement.ItemType == ItemTypeEnum.ValueAccessRes)
                {
                    paramIndex = referenceIdentifierElement.ItemId;
                    paramfound = true;
                    break;
                }
            }
            if (paramfound == false)
            {
                return new Status("Unable to get the blockIndex from the IdedValueItemReferenceIdentifier", StatusType.Unknown, false);
            }

            foreach (var section in GetSectionNames())
            {
                // GetBlockIndex throws on a malformed Block_Index, so one bad section can end the
                // search with an exception that the caller's catch turns into a failed Status.
                if (GetBlockIndex(section, out sectionBlockIndex))
                {
                    if (sectionBlockIndex == paramIndex)
                    {
                        cffSection = section;
                        return new Status(null, StatusType.Unknown, true);
                    }
                }
            }

            return new Status(string.Format("Unable to find the section in the cff file for the static block with Block Index {0}", paramIndex), StatusType.Unknown, false);
        }

        /// <summary>
        /// Takes the ItemId of the first StaticBlock element and matches it against each section's
        /// DD_Item, as read by GetDDItemNumber. It collects every match and returns the first one,
        /// in file order, that IsInstantiableBlock accepts.
        /// </summary>
        private Status GetStaticSection(IdedValueItemReferenceIdentifier paramRid, out string cffSection)
        {
            cffSection = string.Empty;
            uint paramIndex = 0;
            var profilefound = false;

            foreach (var referenceIdentifierElement in paramRid.ValueAccessKey.KeyElements)
            {
                if (referenceIdentifierElement.ItemType == ItemTypeEnum.StaticBlock)
                {
                    paramIndex = referenceIdentifierElement.ItemId;
                    profilefound = true;
                    break;
                }
            }

            if (profilefound == false)
            {
                return new Status("Unable to get the DD_Item value from the IdedValueItemReferenceIdentifier", StatusType.Unknown, false);
            }

            var cffSections = new List<string>();
            foreach (string section in GetSectionNames())
            {
                uint ddItemId;
                if (GetDDItemNumber(section, out ddItemId))
                {
                    if (ddItemId == paramIndex)
                    {
                        cffSections.Add(section);
                    }
                }
            }

            // Two failure statuses can come from here: no section carries the DD_Item at all, or
            // some do but none of them is instantiable.
            if (!cffSections.Any())
            {
                return new Status(string.Format("Unable to find the section in the cff file that matched the DdItem id {0}", paramIndex), StatusType.Unknown, false);
            }

            foreach (string section in cffSections)
            {
                if (IsInstantiableBlock(section))
                {
                    cffSection = section;
                    return new Status(null, StatusType.Unknown, true);
                }
            }

            return new Status("none of the sections that had matching dd item id were instantiable blocks", StatusType.Unknown, false);
        }

        public Status GetVariableDefaultValue(
            string cffPathName, IdedValueItemReferenceIdentifier paramRid, string memberName, uint index, out string result)
        {
            // An empty string is rejected with ArgumentNullException too. These argument checks
            // run before the try, so they throw to the caller rather than becoming a failed
            // Status.
            if (string.IsNullOrEmpty(cffPathName))
            {
                throw new ArgumentNullException("cffPathName", "cffPathName is not valid.");
            }

            if (paramRid == null)
            {
                throw new ArgumentNullException("paramRid", "paramRid is not valid.");
            }

            if (string.IsNullOrEmpty(memberName))
            {
                throw new ArgumentNullException("memberName", "memberName is not valid.");
            }

            result = string.Empty;
            try
            {
                // Reloads the file into the shared field, replacing any file loaded earlier by
                // GetBlocks.
                _iniFile = new IniFile(cffPathName);
                string currentBlockSectionName;
                string defaultValueSectionName = null;
                Status status;
                status = GetStaticSectionForDDItem(paramRid, out currentBlockSectionName);
                // The DD_Item-based second lookup runs only when this Block_Index lookup finds no
                // section. If a section is found but the member is missing from its Defaults
                // section, the call fails without trying the second lookup.
                if (status.IsSuccessful)
                {
                    defaultValueSectionName = currentBlockSectionName + " Defaults";
                    //first attempt
                    if (_iniFile.KeyExists(memberName, defaultValueSectionName))
                    {
                        var fromCffFile = _iniFile.Read(memberName, defaultValueSectionName);
                        fromCffFile = RemoveComments(fromCffFile);
                        // The parts are not trimmed, so for "1, 2" index 2 returns " 2" with its
                        // leading space.
                        var arrayFromCffFile = fromCffFile.Split(new[] {','});
                        // The index counts from 1: for "1,2,3", index 2 returns "2" and index 4
                        // fails. Index 0 succeeds only when the value has no comma, so for "7"
                        // index 0 returns "7", while for "1,2,3" index 0 fails.
                        if (index > 0 && arrayFromCffFile.Count() >= index)
                        {
                            result = arrayFromCffFile.ElementAt((int) index - 1);
                            status = new Status("success", StatusType.Unknown, true);
                        }
                        else if (arrayFromCffFile.Count() == 1 && index == 0)
                        {
                            result = arrayFromCffFile.First();
                            status = new Status("success", StatusType.Unknown, true);
                        }
                        else
                        {
                            status = new Status(string.Format("CFFReader GetVariableDefaultValue failed to get the value for the index {0}", index), StatusType.Unknown, false);
                        }
                    }
                    else
                    {
                        status = new Status(string.Format("CFFReader GetVariableDefaultValue failed to find the variable {0} in the cff file", memberName), StatusType.Unknown, false);
                    }
                }
                else
                {
                    // Second Attempt
                    Status ta_status;
                    string taSection;
                    // The second attempt finds its section through the StaticBlock item's DD_Item
                    // instead of a block index. After that it reads and splits the member's value
                    // exactly like the first attempt.
                    ta_status = GetStaticSection(paramRid, out taSection);
                    if (ta_status.IsSuccessful)
                    {
                        defaultValueSectionName = taSection + " Defaults";
                        if (_iniFile.KeyExists(memberName, defaultValueSectionName))
                        {
                            var fromCffFile = _iniFile.Read(memberName, defaultValueSectionName);
                            fromCffFile = RemoveComments(fromCffFile);
                            var arrayFromCffFile = fromCffFile.Split(new[] { ',' });
                            if (index > 0 && arrayFromCffFile.Count() >= index)
                            {
                                result = arrayFromCffFile.ElementAt((int)index - 1);
                                status = new Status("success", StatusType.Unknown, true);
                            }
                            else if (arrayFromCffFile.Count() == 1 && index == 0)
                            {
                                result = arrayFromCffFile.First();
                                status = new Status("success", StatusType.Unknown, true);
                            }
                            else
                            {
                                status = new Status(string.Format("CFFReader GetVariableDefaultValue failed to get the value for the index {0}", index), StatusType.Unknown, false);
                            }
                        }
                        else
                        {
                            status = new Status(string.Format("CFFReader GetVariableDefaultValue failed to find the variable {0} in the cff file", memberName), StatusType.Unknown, false);
                        }
                    }
                    else
                    {
                        // When both lookups fail, the result wraps both failure statuses as inner
                        // statuses, so the caller can see why each lookup failed.
                        status = new Status(
                            string.Format("CFFReader GetVariableDefaultValue unable to find a block in the cff file {0}", cffPathName),
                            StatusType.Unknown,
                            new List<Status> {status, ta_status},
                            false); 
                    }
                }
                return status;
            }
            catch (Exception ex)
            {
                // Errors inside the try, such as a failure to open the file or a malformed number
                // met during a section search, come back as a failed Status carrying only the
                // exception message.
                return new Status(string.Format("CFFReader GetVariableDefaultValue exception {0}", ex.Message), StatusType.Unknown, false);
            }
        }
    }
}
