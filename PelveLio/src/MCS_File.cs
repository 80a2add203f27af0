/*
 * Loads an Intel HEX style text file whose comment tags ;PN, ;FV, ;GI and ;SP carry extra values,
 * then turns its data records into fixed-size memory blocks. Open must run first. It checks every
 * record's checksum and the trailing end-of-file record, reads the tags, and stores the text in
 * _MCSFileString. ToMemoryBlock then walks that text with ReadLine, which advances the shared
 * cursor _MCSFileCurPos one record at a time. It gathers data records into the parallel
 * AddressArray and DataArray lists and hands them to MemoryBlockResize, which pads them and
 * regroups them into blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using System.IO.Ports;
using Modbus.Device;

namespace PelveLio
{
    public class MCS_File
    {
        /// <summary>
        /// Record types 0 to 5 take the Intel HEX record type values in order; the error codes are
        /// negative so callers can tell them apart from Open's positive length result.
        /// </summary>
        enum Constants
        {
            RECORD_TYPE_DATA = 0x00,
            RECORD_TYPE_EOF,
            RECORD_TYPE_EXTSEGADDR,
            RECORD_TYPE_STARTSEGADDR,
            RECORD_TYPE_EXTLINEARADDR,
            RECORD_TYPE_STARTLINEARADDR,

            ERR_CODE_OK = 0x00,
            ERR_CODE_BAD_CHECKSUM = -1,
            ERR_CODE_BAD_START_CODE = -2,
            ERR_CODE_BAD_RECORD_TYPE = -3,
            ERR_CODE_READ_LINE_FAILED = -4
        }
        /// <summary>
        /// File text with the tag comments cut off, lines rejoined with '\n'; ReadLine reads it
        /// from _MCSFileCurPos.
        /// </summary>
        private string _MCSFileString;
        /// <summary>
        /// Index of the next character ReadLine reads; it starts at 0 and only moves forward, so a
        /// second parse needs a new instance.
        /// </summary>
        private int _MCSFileCurPos;

        /// <summary>
        /// Parallel lists: AddressArray[i] is the address of the bytes in DataArray[i], one entry
        /// per data record while parsing and one per block after ToMemoryBlock.
        /// </summary>
        public List<uint> AddressArray;
        public List<List<byte>> DataArray;
        public List<string> PartNumbers;
        /// <summary>
        /// Text after ;GI, with trailing whitespace trimmed.
        /// </summary>
        public string GoldenBitStream;
        /// <summary>
        /// Set from ;SP; Open fails when the value does not parse as an int.
        /// </summary>
        public int MaxBaudRate;
        /// <summary>
        /// Dot-separated numbers after ;FV, so ;FV1.2.3 gives {1, 2, 3}.
        /// </summary>
        public uint[] CurrentVersion;

        public MCS_File() {
            _MCSFileCurPos = 0;
            AddressArray = new List<uint>();
            DataArray = new List<List<byte> >();
            PartNumbers = new List<string>();
        }

        /// <summary>
        /// Checks one record line by summing the byte pairs between the leading ':' and the last
        /// two characters, taking the two's complement of the low byte and comparing it with those
        /// last two hex digits. Example: :00000001FF sums 00+00+00+01 = 1, and ~1 + 1 gives 0xFF,
        /// which matches.
        /// </summary>
        bool calcCRC(string hexNum) {
            byte ch;
            UInt16 sum = 0;

            for(int i=1; i < (hexNum.Length-2); i+=2) {
                // A pair that is not hex parses as 0 instead of throwing.
                byte.TryParse(hexNum.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out ch);
                sum += ch; 
            }

            byte checksum = (byte)(((byte)~(sum)) + 1);

            // uint.Parse throws if the last two characters are not hex.
            return (checksum == uint.Parse(hexNum.Substring(hexNum.Length-2), System.Globalization.NumberStyles.HexNumber));
        }

        /// <summary>
        /// Returns the length of the stored text on success. It returns ERR_CODE_BAD_START_CODE
        /// when a record fails calcCRC or the last non-empty line is not the end-of-file record,
        /// and ERR_CODE_BAD_CHECKSUM when any of the four tags is missing. Exceptions from
        /// File.OpenRead reach the caller.
        /// </summary>
        public int Open(string Filename) {
            bool partNumbersFound = false;
            bool goldenIdFound = false;
            bool fwVersionFound = false;
            bool maxBaudFound = false;

            FileStream fs = File.OpenRead(Filename);
            
            using (StreamReader sr = new StreamReader(fs, Encoding.UTF8)) {
                string lastLine = "";

                // Splitting on '\n' keeps any '\r'; it is stripped from cleanLine but stays in
                // lines[iter], which is what gets stored.
                string[] lines = sr.ReadToEnd().Split('\n'); 
                
                for (int iter = 0; iter < lines.Length; iter++) {
                    // trim the \r
                    string cleanLine = lines[iter].Replace("\r", "");

                    // remove comments
                    if(cleanLine.IndexOf(";") != -1)
                        cleanLine = cleanLine.Substring(0, cleanLine.IndexOf(";"));

                    // check CRc
                    if(cleanLine != "") {
                        if (!calcCRC(cleanLine)) {
                            return (int)Constants.ERR_CODE_BAD_START_CODE;
                        }
                    }

                    // part numbers
                    if (lines[iter].IndexOf(";PN") != -1) {
                        // Starts after the ';', so entries keep their PN prefix until the loop
                        // removes it: ;PN12,PN34 gives 12 and 34.
                        string substr = lines[iter].Substring(lines[iter].IndexOf(";PN") + 1);
                        PartNumbers = substr.Split(',').ToList();

                        for(int iter2 = 0; iter2 < PartNumbers.Count; iter2++) {
                            PartNumbers[iter2] = PartNumbers[iter2].TrimEnd();
                            PartNumbers[iter2] = PartNumbers[iter2].Replace("PN", "");
                        }

                        // A tagged line keeps only the text before its first ';' plus a '\r', so a
                        // tag on a line of its own leaves an empty line.
                        lines[iter] = lines[iter].Remove(lines[iter].IndexOf(";")) + "\r";
                        partNumbersFound = true;
                    }
                    else if (lines[iter].IndexOf(";FV") != -1) {
                        // uint.Parse throws on a non-numeric part, so a bad ;FV tag ends Open with
                        // an exception rather than an error code.
                        CurrentVersion = Array.ConvertAll(lines[iter].Substring(lines[iter].IndexOf(";FV") + 3).Split('.'), s => uint.Parse(s));
                        
                        lines[iter] = lines[iter].Remove(lines[iter].IndexOf(";")) + "\r";
                        fwVersionFound = true;
                    }
                    else if (lines[iter].IndexOf(";GI") != -1) {
                        GoldenBitStream = lines[iter].Substring(lines[iter].IndexOf(";GI") + 3).TrimEnd();

                        lines[iter] = lines[iter].Remove(lines[iter].IndexOf(";")) + "\r";
                        goldenIdFound = true;
                    }
                    else if (lines[iter].IndexOf(";SP") != -1) {
                        bool res = int.TryParse(lines[iter].Substring(lines[iter].IndexOf(";SP") + 3), out MaxBaudRate);
                        if (res)
                            maxBaudFound = true;

                        lines[iter] = lines[iter].Remove(lines[iter].IndexOf(";")) + "\r";
                    }

                    // remember the last non-empty line
                    if (lines[iter].TrimEnd('\r') != "") {
                        lastLine = lines[iter];
                    }
                }

                // The comparison includes '\r', so the end-of-file record must end in CRLF or be a
                // rewritten tagged line.
                if (lastLine != ":00000001FF\r") {
                    return (int)Constants.ERR_CODE_BAD_START_CODE;
                }

                _MCSFileString = String.Join("\n", lines);
            }

            if(!(partNumbersFound && fwVersionFound && goldenIdFound && maxBaudFound)) {
                return (int)Constants.ERR_CODE_BAD_CHECKSUM;
            }

            return (_MCSFileString.Length);
        }

        /// <summary>
        /// Reads records until the end-of-file record, then packs the data. It returns ERR_CODE_OK,
        /// or the first error from ReadLine, or ERR_CODE_BAD_RECORD_TYPE for an unknown type. j
        /// indexes the entry just added to DataArray, which holds only when the list starts empty,
        /// so run this once after a successful Open.
        /// </summary>
        public int ToMemoryBlock(int BlockSize) {
            byte ByteCount = 0;
            byte RecordType = 0;
            int ErrCode;
            int i;
            uint Address = 0;
            uint UpperAddress = 0;
            bool bDataEOF = false;
            // 255 bytes fits any record, since ByteCount is a byte.
            byte[] Data = new byte[255];
            int j = 0;

            while (!(bDataEOF)) {
                ErrCode = ReadLine(ref ByteCount, ref Address, ref RecordType, ref Data);
                if(ErrCode != (int)Constants.ERR_CODE_OK) {
                    return (ErrCode);
                }

                switch(RecordType) {
                    // Segment and start-address records are read but ignored.
                    case ((int)Constants.RECORD_TYPE_EXTSEGADDR):
                        continue;

                    case ((int)Constants.RECORD_TYPE_STARTSEGADDR):
                        continue;

                    case ((int)Constants.RECORD_TYPE_STARTLINEARADDR):
                        continue;

                    case ((int)Constants.RECORD_TYPE_DATA):
                        // Example: after an extended linear record with data 00 01, UpperAddress
                        // is 0x00010000, so a data record at 0x0020 is stored at 0x00010020.
                        AddressArray.Add(UpperAddress + Address);
                        DataArray.Add(new List<byte>());
                        for(i = 0; i < ByteCount; i++) {
                            DataArray[j].Add(Data[i]);
                        }
                        j++;
                        continue;

                    case ((int)Constants.RECORD_TYPE_EOF):
                        bDataEOF = true;
                        // break leaves only the switch; the loop then ends because bDataEOF is
                        // set.
                        break;

                    case ((int)Constants.RECORD_TYPE_EXTLINEARADDR):
                        // The two data bytes become bits 31 to 16; the lower 16 bits come from
                        // each data record's own address.
                        UpperAddress = (Convert.ToUInt32(Data[0])<<24) | (Convert.ToUInt32(Data[1])<<16);
                        continue;

                    default:
                        return ((int)Constants.ERR_CODE_BAD_RECORD_TYPE);                        
                }
            }

            MemoryBlockResize(BlockSize);

            return ((int)Constants.ERR_CODE_OK);
        }

        /// <summary>
        /// Expects 16-byte records whose addresses step by 16. BlockSize must be at least 16,
        /// because blockDepth is zero otherwise and the padding and the loop condition divide by
        /// it. Example: BlockSize 256 gives blockDepth 16, and 20 records are padded to 32, giving
        /// two 256-byte blocks.
        /// </summary>
        private void MemoryBlockResize(int BlockSize) {
            int j = 0;
            int k = 0;
            int r = 0;
            int blockDepth = BlockSize / 16;

            //
            // Add 0xFFs to values to make full 128-bit word block
            //
            int numLastBlockValues = 16 - DataArray[DataArray.Count - 1].Count;
            // Needs at least one data record; only the last record is padded up to 16 bytes with
            // 0xFF.
            if(numLastBlockValues > 0) {
                for(j = 0; j < numLastBlockValues; j++) {
                    DataArray[DataArray.Count - 1].Add(0xFF);
                }
            }

            // Records are padded to a multiple of 16 and of blockDepth, so the
            // AddressArray.Count / blockDepth blocks built below hold every record.
            int padCount = 16;
            // padCount becomes the smallest multiple of 16 that blockDepth divides: blockDepth 16
            // gives 16, and blockDepth 24 (BlockSize 384) gives 48.
            while(padCount % blockDepth != 0)
                padCount += 16;
            int addressRemainder = AddressArray.Count % padCount;
            if(addressRemainder != 0) {
                int numMissingAddresses = padCount - addressRemainder;
                for(j = 0; j < numMissingAddresses; j++) {
                    // Filler records continue the addresses in steps of 16 and hold sixteen 0xFF
                    // bytes. Example: BlockSize 128 gives blockDepth 8 and padCount 16; 20 records
                    // leave remainder 4, so 12 are added, making 32 records and four 128-byte
                    // blocks.
                    AddressArray.Add(AddressArray[AddressArray.Count - 1] + 16);
                    DataArray.Add(new List<byte>());
                    for(k = 0; k < 16; k++) {
                        DataArray[DataArray.Count - 1].Add(0xFF);
                    }
                }
            }
            //
            // Pack blockDepth consecutive 128-bit words into one block,
            // keeping the address of the first word of each block.
            //
            j = 0;
            r = 0;

            List<UInt32> newAddressArray = new List<uint>();
            List<List<byte>> newDataArray = new List<List<byte>>();

            // The do-while builds at least one block; each block takes blockDepth consecutive
            // records starting at j.
            do {
                newAddressArray.Add(AddressArray[j]);
                newDataArray.Add(new List<byte>());
                for(int i = 0; i < blockDepth; i++) {
                    for(k = 0; k < DataArray[i + j].Count; k++) {
                        newDataArray[r].Add(DataArray[i + j][k]);
                    }
                }
                
                j += blockDepth;
                r++;
            } while(r < (AddressArray.Count / blockDepth));

            AddressArray = new List<uint>(newAddressArray);
            DataArray = new List<List<byte>>(newDataArray);
        }

        /// <summary>
        /// Parses the record at _MCSFileCurPos: ':' then two hex digits for the byte count, four
        /// for the address, two for the type, two per data byte, then two for the checksum. It then
        /// skips two more characters, taken as the '\r\n' line end, so the cursor lands on the next
        /// ':'. A non-hex digit or reading past the end throws.
        /// </summary>
        private int ReadLine(ref byte ByteCount, ref uint Address, ref byte RecordType, ref byte[] Data) {
            int i;
            uint Checksum = 0;

            if(_MCSFileString[_MCSFileCurPos] != ':') {
                return (int)Constants.ERR_CODE_BAD_START_CODE;
            }
            _MCSFileCurPos += 1;

            // The checksum covers the characters from here, just after ':', up to CurStop.
            int CurStart = _MCSFileCurPos;

            // Extract ByteCount from MCS file
            ByteCount = Convert.ToByte(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos]) << 4);
            ByteCount += ASCIIHexToByte(_MCSFileString[_MCSFileCurPos+1]);
            _MCSFileCurPos += 2;

            // Extract Address from MCS file
            Address = Convert.ToUInt32(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos]) << 12);
            Address += Convert.ToUInt32(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos+1]) << 8);
            Address += Convert.ToUInt32(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos+2]) << 4);
            Address += Convert.ToUInt32(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos+3]));
            _MCSFileCurPos += 4;

            // Extract RecordType from MCS file
            RecordType = Convert.ToByte(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos]) << 4);
            RecordType += ASCIIHexToByte(_MCSFileString[_MCSFileCurPos+1]);
            _MCSFileCurPos += 2;

            // Extract Data from MCS file
            for(i = 0; i < ByteCount; i++) {
                Data[i] = Convert.ToByte(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos]) << 4);
                Data[i] += ASCIIHexToByte(_MCSFileString[_MCSFileCurPos+1]);
                _MCSFileCurPos += 2;
            }

            // Find Stopping point for Checksum Calculation
            int CurStop = _MCSFileCurPos;

            // Extract Checksum value from MCS file
            Checksum = Convert.ToUInt32(ASCIIHexToByte(_MCSFileString[_MCSFileCurPos]) << 4);
            Checksum += ASCIIHexToByte(_MCSFileString[_MCSFileCurPos+1]);
            _MCSFileCurPos += 2;

            // Calculate Checksum
            if (ChecksumCalculation(CurStart, CurStop) != Checksum) {
                return (int)Constants.ERR_CODE_BAD_CHECKSUM;
            }

            _MCSFileCurPos += 2;
            
            return (int)Constants.ERR_CODE_OK;
        }

        /// <summary>
        /// Converts one hex digit, upper or lower case, to 0 to 15; byte.Parse throws
        /// FormatException on anything else.
        /// </summary>
        private byte ASCIIHexToByte(char ASCII_Char) {
            return (byte.Parse(ASCII_Char.ToString(), System.Globalization.NumberStyles.HexNumber));
        }

        /// <summary>
        /// Sums the byte pairs from CurStart up to CurStop and returns the two's complement of the
        /// low byte. Example: extended linear record bytes 02 00 00 04 00 01 sum to 7, giving 0xF9.
        /// </summary>
        private byte ChecksumCalculation(int CurStart, int CurStop) {
            int i;
            uint CheckSum = 0;
            uint LengthOfMCS_Data = (uint)(CurStop - CurStart);

            for (i = CurStart; i < (CurStart + LengthOfMCS_Data); i+=2) {
                CheckSum += Convert.ToUInt32(ASCIIHexToByte(_MCSFileString[i]) << 4) + ASCIIHexToByte(_MCSFileString[i+1]);
            }

            CheckSum = (((~CheckSum) + 1) & 0xFF);

            return (Convert.ToByte(CheckSum));
        }
    }
}
