/*
 * Drives a controller over Modbus through a single Modbus_Interface. Connection and timeout calls
 * pass straight through to it, and every other method reads or writes holding or input registers
 * at fixed offsets. The device's 32-bit values travel as two 16-bit registers with the high word
 * first, so most setters read the pair, change one bit field, and write both words back. Raw ADC
 * counts are scaled here into volts and degrees Celsius. EEPROM commands share the register pair
 * at EEPROM_CMD_OFFSET, and image updates use the command, address and data registers at 0x0400 to
 * 0x0404.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Pipes;

namespace PelveLio
{
    public class GALTEZA_Common_Modbus
    {        
        // Controller Information
        private const int EEPROM_CONTROLLER_PN_OFFSET = 2010;
        // Registers offsets exchanged over Modbus (as READ INPUT REG).
        private const int EEPROM_MODUBUS_SW_BASE_ADDRESS = 2300;

        // Register offests exchanged over Modbus (as READ HOLDING REGISTERS).
        private const int BITSTREAM_PN_OFFSET = 0;
        private const int BITSTREAM_REV_OFFSET = 2;
        private const int V3V3V_OFFSET = 4;
        private const int V1V8V_OFFSET = 6;
        private const int V1V_OFFSET = 10;
        private const int ARTIX_TEMP_OFFSET = 14;
        /// <summary>
        /// Each firmware version offset is read as a register pair: the first register packs three
        /// version fields and the second holds a fourth (see ReadSWEEPROMValue).
        /// </summary>
        private const int MLC_JENKINS_FV_OFFSET = 24;
        private const int FPHPLED_JENKINS_FV_OFFSET = 240;
        /// <summary>
        /// In this pair, bit 0 is the RS485 termination flag and bits 16 to 25 hold five 2-bit DIO
        /// function fields.
        /// </summary>
        private const int DOUTPUTS_OFFSET = 48;
        /// <summary>
        /// In the low word of this pair, bits 0-7 hold the Modbus node address and bits 8-11 hold
        /// the baud-rate index.
        /// </summary>
        private const int MODBUS_CONFIG_REG_OFFSET = 244;
        /// <summary>
        /// EEPROM command pair: the high word carries the device's response (DONE when finished).
        /// The low word carries the command or, for ILL memory access, successive address and data
        /// halves.
        /// </summary>
        private const int EEPROM_CMD_OFFSET = 246;

        // Bit masks.
        private const int DOUTPUTS_DIO1_FUNC_OFFSET = 16;
        /// <summary>
        /// Each DIO function is a 2-bit field, and its mask is 3 shifted left by the matching
        /// offset; for example, DIO3 is 3 &lt;&lt; 20 = 0x300000.
        /// </summary>
        private const int DOUTPUTS_DIO1_FUNC_MASK = 0x30000;
        private const int DOUTPUTS_DIO2_FUNC_OFFSET = 18;
        private const int DOUTPUTS_DIO2_FUNC_MASK = 0xC0000;
        private const int DOUTPUTS_DIO3_FUNC_OFFSET = 20;
        private const int DOUTPUTS_DIO3_FUNC_MASK = 0x300000;
        private const int DOUTPUTS_DIO4_FUNC_OFFSET = 22;
        private const int DOUTPUTS_DIO4_FUNC_MASK = 0xC00000;
        private const int DOUTPUTS_DIO5_FUNC_OFFSET = 24;
        private const int DOUTPUTS_DIO5_FUNC_MASK = 0x3000000;

        // Soft Register Configuration Bit Masks
        private const int SOFT_REGS_MODBUS_CONFIG_MBUS_NODE_A_OFFSET = 0;
        /// <summary>
        /// These masks apply only to the low word (the second register) of the config pair.
        /// </summary>
        private const int SOFT_REGS_MODBUS_CONFIG_MBUS_NODE_A_MASK = 0xFF;
        private const int SOFT_REGS_MODBUS_CONFIG_MBUS_BDRATE_OFFSET = 8;
        private const int SOFT_REGS_MODBUS_CONFIG_MBUS_BDRATE_MASK = 0xF00;

        // Update memory Command and Responses.
        private const int UPDATE_MEM_CMD_NOP = 0;
        private const int UPDATE_MEM_CMD_START_UPDATE = 1;
        private const int UPDATE_MEM_CMD_UPDATE_FINISHED = 2;
        private const int UPDATE_MEM_CMD_START_VERIFY = 3;
        private const int UPDATE_MEM_CMD_VERIFY_FINISHED = 4;
        private const int UPDATE_MEM_CMD_LOAD_GOLD_IMAGE = 0xA0;
        private const int UPDATE_MEM_CMD_LOAD_FIELD_IMAGE = 0xA1;
        /// <summary>
        /// Update_Unlock writes these two codes back to back, CODE1 first and then CODE2.
        /// </summary>
        private const int UPDATE_MEM_CMD_UNLOCK_CODE1 = 0xAB;
        private const int UPDATE_MEM_CMD_UNLOCK_CODE2 = 0xBA;
        private const int UPDATE_MEM_CMD_ERROR = 0xFF;
        
        // Registers offsets exchanged over Modbus (as READ HOLDING REGISTERS).
        private const int UPDATE_COMMAND_MODBUS_REG = 0x0400;
        /// <summary>
        /// Update_ProgramData and Update_ReadData write the 32-bit address here as two words, high
        /// word first.
        /// </summary>
        private const int UPDATE_ADDR_MODBUS_REG = 0x0402;
        /// <summary>
        /// Update_ProgramData writes its packed words here, and Update_ReadData reads 64 registers
        /// from here.
        /// </summary>
        private const int UPDATE_DATA_MODBUS_REG = 0x0404;

        // The internal ModbusClient object used to communicate with the controller. 
        private Modbus_Interface modbusInterface;

        /// <summary>
        /// Lists the same nine rates, in the same order, as the index table in GetModbusBaudrate
        /// and SetModbusBaudrate, although those methods use literal numbers rather than this enum.
        /// </summary>
        public enum SerialComBaudrateEnum : int
        {
            BAUDRATE_9600 = 9600,
            BAUDRATE_19200 = 19200,
            BAUDRATE_38400 = 38400,
            BAUDRATE_57600 = 57600,
            BAUDRATE_115200 = 115200,
            BAUDRATE_128000 = 128000,
            BAUDRATE_256000 = 256000,
            BAUDRATE_460800 = 460800,
            BAUDRATE_921600 = 921600,
        }
     
        /// <summary>
        /// Values written to the low word of the EEPROM command pair; ILL_MEM_READ and
        /// ILL_MEM_WRITE start the multi-write sequences in ReadILLEEPROMRegister and
        /// WriteILLEEPROMFullRegisters.
        /// </summary>
        public enum EEPROMCommandEnum : int
        {
            IDLE = 0,
            SAVE_PARAMS = 1,
            SETFACTORY = 2,
            ILL_MEM_READ = 3,
            ILL_MEM_WRITE = 4,
        }

        /// <summary>
        /// NONE is written as the high word with each command, and SendEEPROMCommand waits for the
        /// device to replace it with DONE (0xFFFF).
        /// </summary>
        public enum EEPROMResponseEnum : int
        {
            NONE = 0,
            DONE = 65535
        }

        /// <summary>
        /// Creates an instance of a GALTEZA_Common_Modbus object.
        /// </summary>
        public GALTEZA_Common_Modbus( bool usePipe )
        {
            // usePipe is handed to the interface unchanged; this class does not keep or read it.
            modbusInterface = new Modbus_Interface( usePipe );
        }

        /// <summary>
        /// Checks if COTS modbus interface is connected (using USB protocol).
        /// </summary>
        public bool Connected { get { return modbusInterface.Connected; } }

        /// <summary>
        /// Gets the current Modbus master node address (for RTU protocol).
        /// </summary>
        public byte MasterRTU_NodeAddress { get { return modbusInterface.MasterRTU_NodeAddress; } }
        /// <summary>
        /// Read-only views of the port settings the interface currently holds.
        /// </summary>
        public string SerialCOMPort { get { return modbusInterface.SerialCOMPort; } }
        public int SerialBaudrate { get { return modbusInterface.SerialBaudrate; } }

        public int modbus_rtu_ReadTimeout 
        {
            get { return modbusInterface.modbus_rtu_ReadTimeout; }
            set { modbusInterface.modbus_rtu_ReadTimeout = value; }
        }

        public int modbus_rtu_WriteTimeout 
        {
            get { return modbusInterface.modbus_rtu_WriteTimeout; }
            set { modbusInterface.modbus_rtu_WriteTimeout = value;}
        }

        /// <summary>
        /// Checks if serial interface is a GALTEZA virtual COM port created by GALTEZA (using TCP/IP protocol).
        /// </summary>
        public bool IsTCPIP()
        {
            return modbusInterface.isTCPIP;
        }

        /// <summary>
        /// Initiates connection with GALTEZA device using modbus protocol (COTS controller with USB or TCP/IP link).
        /// </summary>
        public bool Connect(string SerialCOMPort, int SerialBaudrate, byte ModbusAddressNode)
        {
            // Passes the port, baud rate and node address straight to the interface and returns
            // its result; every register method below needs this connection in place.
            return modbusInterface.Connect(SerialCOMPort, SerialBaudrate, ModbusAddressNode);
        }

        /// <summary>
        /// Terminates connection with GALTEZA COTS device.
        /// </summary>
        public bool Disconnect()
        {
            return modbusInterface.Disconnect();
        }
        /// <summary>
        /// Sets Serial COM Port timeout value (in miliseconds).
        /// </summary>
        public bool SetReadTimeout(int timeout)
        {
            return modbusInterface.SetReadTimeout(timeout);
        }

        /// <summary>
        /// Sets Serial COM Port write timeout value (in miliseconds).
        /// </summary>
        public bool SetWriteTimeout(int timeout)
        {
            return modbusInterface.SetWriteTimeout(timeout);
        }

        /// <summary>
        /// Reads 3.3V voltage power in Volts scale.
        /// </summary>
        public double ReadFPGA3V3()
        {
            // Scales the raw count by 5.008 / 4096; for example, 2700 counts give about 3.301 V.
            uint RawValue = Read32bitReg(V3V3V_OFFSET);
            return RawValue * 5.008 / 4096.00;
        }

        /// <summary>
        /// Reads 1.8V voltage power in Volts scale.
        /// </summary>
        public double ReadFPGA1V8()
        {
            uint RawValue = Read32bitReg(V1V8V_OFFSET);
            // Same 12-bit scaling with a 3.0 V full scale: 2458 counts give about 1.800 V.
            return RawValue * 3.000 / 4096.00;
        }

        /// <summary>
        /// Reads 1.0V voltage power in Volts scale.
        /// </summary>
        public double ReadFPGA1V0()
        {
            uint RawValue = Read32bitReg(V1V_OFFSET);
            // Shares the 3.0 V scale with the 1.8 V rail, so 1365 counts give about 1.000 V.
            return RawValue * 3.000 / 4096.00;
        }
 
        /// <summary>
        /// Reads DIO Function registers value using DIO ID.
        /// </summary>
        public int ReadDIOFuncRegValue(int DIO_ID)
        {
            // Reads the whole 32-bit DOUTPUTS value, from which the selected 2-bit field is then
            // isolated.
            uint OutputReg = Read32bitReg(DOUTPUTS_OFFSET);
            int AuxMask;
            int Offset;
            switch(DIO_ID)
            {
                case 1: AuxMask = DOUTPUTS_DIO1_FUNC_MASK; Offset = DOUTPUTS_DIO1_FUNC_OFFSET;  break;
                case 2: AuxMask = DOUTPUTS_DIO2_FUNC_MASK; Offset = DOUTPUTS_DIO2_FUNC_OFFSET;  break;
                case 3: AuxMask = DOUTPUTS_DIO3_FUNC_MASK; Offset = DOUTPUTS_DIO3_FUNC_OFFSET;  break;
                case 4: AuxMask = DOUTPUTS_DIO4_FUNC_MASK; Offset = DOUTPUTS_DIO4_FUNC_OFFSET;  break;
                case 5: AuxMask = DOUTPUTS_DIO5_FUNC_MASK; Offset = DOUTPUTS_DIO5_FUNC_OFFSET;  break;
                // Unknown DIO ids return -1; the register read above has already happened.
                default: 
                    return -1;
            }

            // Example: register 0x00080000 with DIO_ID 2 masks to 0x80000, then shifts right by 18
            // to give 2.
            return Convert.ToInt32(OutputReg & AuxMask) >> Offset; 
        }
    
        /// <summary>
        ///  Write DIO Function registers value using DIO ID.
        /// </summary>
        public void WriteDIOFuncRegValue(int DIO_ID, int Value)
        {
            ushort[] Data = new ushort[2];
            // Read-modify-write: reading the current pair first keeps the other DIO fields and the
            // termination bit intact.
            uint OutputReg = Read32bitReg(DOUTPUTS_OFFSET);
            int AuxMask;
            int Offset;
            switch(DIO_ID)
            {
                case 1: AuxMask = DOUTPUTS_DIO1_FUNC_MASK; Offset = DOUTPUTS_DIO1_FUNC_OFFSET;  break;
                case 2: AuxMask = DOUTPUTS_DIO2_FUNC_MASK; Offset = DOUTPUTS_DIO2_FUNC_OFFSET;  break;
                case 3: AuxMask = DOUTPUTS_DIO3_FUNC_MASK; Offset = DOUTPUTS_DIO3_FUNC_OFFSET;  break;
                case 4: AuxMask = DOUTPUTS_DIO4_FUNC_MASK; Offset = DOUTPUTS_DIO4_FUNC_OFFSET;  break;
                case 5: AuxMask = DOUTPUTS_DIO5_FUNC_MASK; Offset = DOUTPUTS_DIO5_FUNC_OFFSET;  break;
                // Unknown ids return without writing, after the register has been read.
                default: return;
            }
            // Clears only the selected field, then ORs in Value shifted to its offset; for
            // example, DIO1 with Value 3 sets bits 16 and 17.
            OutputReg = Convert.ToUInt32(OutputReg & ~AuxMask);
            OutputReg |= Convert.ToUInt32(Value << Offset);

            // Splits the value back into a high word and a low word, in the order Read32bitReg
            // expects.
            Modbus_32bitregTo16bitRegs(OutputReg, ref Data[0], ref Data[1]);
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(DOUTPUTS_OFFSET), Data);
        }
    
        /// <summary>
        ///  Read RS485 Termination Resistor value - to be deprecated.
        /// </summary>
        public uint GetRS485TerminationResistor()
        {
            // Returns bit 0 of the 32-bit value (bit 0 of the low register), so the result is 0 or
            // 1.
            uint Output = Read32bitReg(DOUTPUTS_OFFSET);
            return (Output & 0x00000001);
        }
    
        /// <summary>
        /// Write RS485 Termination Resistor value - to be deprecated.
        /// </summary>        
        public void SetRS485TerminationResistor(uint Value)
        {
            ushort[] Data = new ushort[2];
            uint OutputReg = Read32bitReg(DOUTPUTS_OFFSET);
            // Clears bit 0 and ORs in only the lowest bit of Value, so odd values set the flag and
            // even values clear it; the DIO fields are preserved.
            OutputReg = Convert.ToUInt32(OutputReg & 0xFFFFFFFE);
            OutputReg |= (Value & 0x00000001);
            Modbus_32bitregTo16bitRegs(OutputReg, ref Data[0], ref Data[1]);
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(DOUTPUTS_OFFSET), Data);
        }
    
        /// <summary>
        /// Read FPGA Die temperature in Celsius degrees.
        /// </summary>
        /// <returns></returns>
        public float GetFPGATemp()
        {
            uint RegValue = Read32bitReg(ARTIX_TEMP_OFFSET);
            // Scales the count by 503.975 / 4096 and subtracts 273.156; for example, 2500 counts
            // give about 307.60 - 273.156 ≈ 34.45 °C.
            return  (float)((RegValue  * 503.975/4096.0) - 273.156);
        }
    
        /// <summary>
        /// Read Bitstream Version value (RevA, RevB or RevC).
        /// </summary>
        public string GetBitstreamVersion()
        {
            string Number = "";
            string Letter = "";

            // Any read or conversion failure is swallowed. A failed part-number read gives an
            // empty string, and a failed revision read alone gives just the part number.
            try
            { 
                // Read Bitstream part number from registers.
                ushort[] LSW_PN_Word = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(BITSTREAM_PN_OFFSET), 2);
                // Combines the two words into one 32-bit number, high word first, and prints it in
                // decimal.
                Number = String.Format("{0}", (Convert.ToUInt32(LSW_PN_Word[0]) << 16) + Convert.ToUInt32(LSW_PN_Word[1]));

                // Read Bitstream Revision from registers.
                LSW_PN_Word = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(BITSTREAM_REV_OFFSET), 2);
                uint Rev = (Convert.ToUInt32(LSW_PN_Word[0]) << 16) + Convert.ToUInt32(LSW_PN_Word[1]);
                // Turns the low three bytes of the revision value into three characters, least
                // significant byte first; for example, 0x00434241 yields "ABC".
                Letter = Convert.ToChar(Rev &      0x000000FF).ToString() +
                         Convert.ToChar(Rev >>  8 &0x000000FF).ToString() +
                         Convert.ToChar(Rev >> 16 & 0x000000FF).ToString();

            }
            catch(Exception)
            {
            }

            // return PN-RevA.
            return Number + Letter;
        }   
    
        /// <summary>
        /// Read modbus node address from Controller registers.
        /// </summary>
        public int GetModbusNodeAddress()
        {
            // The node address is the low byte of the second (low) word; the high word is ignored.
            ushort[] CfgValue = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(MODBUS_CONFIG_REG_OFFSET), 2);
            return CfgValue[1] & SOFT_REGS_MODBUS_CONFIG_MBUS_NODE_A_MASK;
        }
    
        /// <summary>
        /// Write modbus node address value into controller registers.
        /// </summary>
        public void SetModbusNodeAddress(int Address)
        {
            // Read-modify-write of the config pair, so the baud-rate index and the high word are
            // kept.
            ushort[] CfgValue = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(MODBUS_CONFIG_REG_OFFSET), 2);
            // Keeps the upper byte of the low word and clears the old address byte before the new
            // one is ORed in.
            CfgValue[1] = Convert.ToUInt16(CfgValue[1] & 0xFF00);
            CfgValue[1] |= Convert.ToUInt16(Address);
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(MODBUS_CONFIG_REG_OFFSET), CfgValue);
            // After the register write, the interface's own node address is set to the same value.
            modbusInterface.MasterRTU_NodeAddress = Convert.ToByte(Address);
        }

        /// <summary>
        /// Read modbus baudrate index value from controller registers.
        /// </summary>
        public int GetModbusBaudrateIndex()
        {
            ushort[] CfgValue = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(MODBUS_CONFIG_REG_OFFSET), 2);
            // Example: low word 0x0411 masks to 0x0400 and shifts right by 8, giving index 4,
            // which GetModbusBaudrate maps to 115200.
            return (CfgValue[1] & SOFT_REGS_MODBUS_CONFIG_MBUS_BDRATE_MASK) >> SOFT_REGS_MODBUS_CONFIG_MBUS_BDRATE_OFFSET;
        }

        /// <summary>
        /// Write modbus baudrate index value into controller registers.
        /// </summary>
        public void SetModbusBaudrateIndex(int Index)
        {
            ushort[] CfgValue = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(MODBUS_CONFIG_REG_OFFSET), 2);
            // 0xF0FF clears only bits 8-11, so the node address in bits 0-7 and bits 12-15 stay as
            // read.
            CfgValue[1] = Convert.ToUInt16(CfgValue[1] & 0xF0FF);
            // Index is not masked here; SetModbusBaudrate only ever passes 0 to 8.
            CfgValue[1] |= Convert.ToUInt16(Index << SOFT_REGS_MODBUS_CONFIG_MBUS_BDRATE_OFFSET);
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(MODBUS_CONFIG_REG_OFFSET), CfgValue);
        }
 
        /// <summary>
        /// Read modbus baudrate value from controller registers.
        /// </summary>
        public int GetModbusBaudrate()
        {
            int Index = GetModbusBaudrateIndex();

            // Index-to-rate table; indexes 9 to 15 from the 4-bit field return 0.
            switch(Index)
            {
                case 0: return 9600;
                case 1: return 19200;            
                case 2: return 38400;
                case 3: return 57600;                        
                case 4: return 115200;
                case 5: return 128000;                        
                case 6: return 256000;
                case 7: return 460800;                        
                case 8: return 921600;
                default: return 0;
            }
        }

        /// <summary>
        /// Write modbus baudrate value into controller registers.
        /// </summary>
        public void SetModbusBaudrate(int Baudrate)
        {
            int Index;

            // Any rate outside the table falls back to index 0, which is 9600.
            switch(Baudrate)
            {
                case 9600:   Index = 0; break;
                case 19200:  Index = 1; break;
                case 38400:  Index = 2; break;
                case 57600:  Index = 3; break;
                case 115200: Index = 4; break;
                case 128000: Index = 5; break;
                case 256000: Index = 6; break;
                case 460800: Index = 7; break;
                case 921600: Index = 8; break;
                default:     Index = 0; break;
            }
            
            SetModbusBaudrateIndex( Index );
        }

              
        /// <summary>
        /// Reads controller's software version values.
        /// </summary>
        public uint[] ReadSWEEPROMValue( ECONTROLLER eControllerType )
        {
            uint Cfg0 = 0;
            uint Cfg1 = 0;
            uint Cfg2 = 0;
            uint Cfg3 = 0;

            // Each controller type reads a different register block; a type matching none of the
            // cases returns four zeros without any bus access.
            switch ( eControllerType )
            {
                case ECONTROLLER.E_COMMON:
                    {
                        // Eight input registers form four 32-bit values, each built from an
                        // adjacent pair with the high word first.
                        ushort[] registers = modbusInterface.ReadInputRegisters(Convert.ToUInt16(EEPROM_MODUBUS_SW_BASE_ADDRESS), 8);

                        Cfg0 = (Convert.ToUInt32(registers[0]) << 16) + Convert.ToUInt32(registers[1]);
                        Cfg1 = (Convert.ToUInt32(registers[2]) << 16) + Convert.ToUInt32(registers[3]);
                        Cfg2 = (Convert.ToUInt32(registers[4]) << 16) + Convert.ToUInt32(registers[5]);
                        Cfg3 = (Convert.ToUInt32(registers[6]) << 16) + Convert.ToUInt32(registers[7]);
                        break;
                    }
                case ECONTROLLER.E_MLC:
                    {
                        // The first register splits into three fields: the high nibble of its high
                        // byte, the low nibble of that byte, and its low byte. The second register
                        // is returned as is, so 0x1203 and 57 give {1, 2, 3, 57}.
                        ushort[] registers = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(MLC_JENKINS_FV_OFFSET), 2);
                        byte LSB = (byte)registers[0];
                        byte MSB = (byte)(registers[0] >> 8);
                  
                        Cfg0 = Convert.ToUInt32(MSB) >> 4;
                        Cfg1 = Convert.ToUInt32(MSB) & 0x0F;
                        Cfg2 = Convert.ToUInt32(LSB);
                        Cfg3 = Convert.ToUInt32(registers[1]);
                        break;
                    }
                case ECONTROLLER.E_FPHPLED: 
                    {
                        // Same split as E_MLC, but read from FPHPLED_JENKINS_FV_OFFSET.
                        ushort[] registers = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(FPHPLED_JENKINS_FV_OFFSET), 2);
                        byte LSB = (byte)registers[0];
                        byte MSB = (byte)(registers[0] >> 8);

                        Cfg0 = Convert.ToUInt32(MSB) >> 4;
                        Cfg1 = Convert.ToUInt32(MSB) & 0x0F;
                        Cfg2 = Convert.ToUInt32(LSB);
                        Cfg3 = Convert.ToUInt32(registers[1]);
                        break;
                    }
            }

            return new uint[] { Cfg0, Cfg1, Cfg2, Cfg3 };
        }

        /// <summary>
        /// Reads controller's part number registers from EEPROM.
        /// </summary>
        public uint ReadEEPROMPartNumber()
        {
            // Combines the two input registers, high word first.
            ushort[] Value = modbusInterface.ReadInputRegisters(Convert.ToUInt16(EEPROM_CONTROLLER_PN_OFFSET), 2);
            return (Convert.ToUInt32(Value[0]) << 16) + Convert.ToUInt32(Value[1]);
        }

        /// <summary>
        /// Reads EEPROM Command Register.
        /// </summary>
        public uint ReadEEPROMCommandRegister()
        {
            // Returns the EEPROM command pair as one value, with the response in bits 16-31 and
            // the command in bits 0-15.
            ushort[] regs = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), 2);
            return (Convert.ToUInt32(regs[0]) << 16) + Convert.ToUInt32(regs[1]);
        }

        /// <summary>
        /// Sends EEPROM Command (save parameters or factory settings).
        /// </summary>
        public void SendEEPROMCommand(EEPROMCommandEnum CMD)
        {
            // Send command.
            ushort[] Data = new ushort[2] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(CMD) };
            // The high word is written as NONE along with the command, so the poll below starts
            // from NONE rather than from an earlier DONE.
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), Data);
            // Polls with no delay or count limit until the high word equals DONE, so the call
            // blocks until then; a failing read throws out of the loop.
            while( true )
            {
                uint RetVal = ReadEEPROMCommandRegister() >> 16;
                if( RetVal == Convert.ToUInt32(EEPROMResponseEnum.DONE) ) break;
            }
            // Afterwards resets the pair to NONE/IDLE so the next command starts from that state.
            Data = new ushort[2] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(EEPROMCommandEnum.IDLE) };
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), Data);
        }

        /// <summary>
        /// Just for debug purpose. Read a certain ILL EEPROM register.
        /// </summary>
        public uint ReadILLEEPROMRegister( uint Address )
        {
            // Makes three writes to the same pair, all with the high word NONE: ILL_MEM_READ, then
            // the address's high half, then its low half.
            ushort[] RegisterValue = new ushort[]{ Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(GALTEZA_Common_Modbus.EEPROMCommandEnum.ILL_MEM_READ) };
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegisterValue);
            
            RegisterValue = new ushort[]{ Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(Address >> 16 & 0xFFFF) };
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegisterValue);
            
            RegisterValue = new ushort[]{ Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(Address & 0xFFFF) };
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegisterValue);

            // Two consecutive reads of the low word are taken as the high half and then the low
            // half of the value, so their count and order must stay as written.
            ushort[] RetVal = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), 2);
            uint MSW = Convert.ToUInt32((uint)RetVal[1] & 0x0000FFFF) << 16;
            RetVal = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), 2);
            uint LSW = Convert.ToUInt32(RetVal[1]);
            LSW &= 0x0000FFFF;
            return MSW + LSW;
        }

        /// <summary>
        /// Writes 32 bytes into ILL EEPROM.
        /// </summary>
        public void WriteILLEEPROMFullRegisters( List<uint> Data )
        {
            int i;
            uint nAddress = 0;

            // Sixteen passes of two 32-bit values each consume Data[0] to Data[31]. A list with
            // fewer than 32 entries throws ArgumentOutOfRangeException partway through, after the
            // earlier values have been written.
            for(i=0; i<32; i += 2)
            {
                // Each pass writes seven low-word values to the command pair: ILL_MEM_WRITE, the
                // address high and low halves, then the high and low halves of Data[i] and of
                // Data[i+1].
                ushort[] RegValue = new ushort[] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(GALTEZA_Common_Modbus.EEPROMCommandEnum.ILL_MEM_WRITE) };
                modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegValue );
                
                RegValue = new ushort[] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16((nAddress >> 16) & 0xFFFF)  }; 
                modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegValue);
                
                RegValue = new ushort[] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(nAddress & 0xFFFF) }; 
                modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegValue);
                
                RegValue = new ushort[] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16((Data[i] >> 16) & 0xFFFF) }; 
                modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegValue);
                
                RegValue = new ushort[] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(Data[i] & 0xFFFF) }; 
                modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegValue);
                
                RegValue = new ushort[] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16((Data[i+1] >> 16) & 0xFFFF) }; 
                modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegValue);
                
                RegValue = new ushort[] { Convert.ToUInt16(EEPROMResponseEnum.NONE), Convert.ToUInt16(Data[i+1] & 0xFFFF) }; 
                modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(EEPROM_CMD_OFFSET), RegValue);

                // The address advances by 8 for each pair of values, running 0, 8, ..., 120.
                nAddress        += 8;
            }
        }

       
        /// <summary>
        /// Converts temperature given in Celsius degrees to 12-bit ADC reading.
        /// </summary>
        public static ushort MCP9701A_TempToXADCReg(float Temp)
        {
            // Models 0.4 V at 0 °C plus 19.5 mV per °C against a 2.9 V, 4096-count scale. For
            // example, 25 °C gives 0.8875 V, and 0.8875 × 4096 / 2.9 ≈ 1253.5, which
            // Convert.ToUInt16 rounds to 1254. Results below 0 or above 65535 throw
            // OverflowException.
            return Convert.ToUInt16(4096* ((19.5/1000 *Temp) + 0.4)/2.9);
        }

        /// <summary>
        /// Converts temperature given 12-bit ADC reading to Celsius degrees.
        /// </summary>
        public static float MCP9701A_XADCRegToTemp(ushort RegValue)
        {
            // Inverse of the conversion above: 1254 counts give (0.8878 - 0.4) / 0.0195 ≈ 25.02
            // °C.
            return (float)( ( (2.9 * RegValue/4096) - 0.4) / 0.0195);
        }

        /// <summary>
        /// Converts 12-bit ADC reading to DC forward current value (in Ampers).
        /// </summary>
        public static float ISMON_RegToVoltage(ushort RegValue)
        {
            // Divides the count by 4096 and then by 10; for example, 2048 gives 0.05.
            return (float)(Convert.ToDouble(RegValue) / 4096.0 / 10.0);
        }

        /// <summary>
        /// Reads a 32-bit Modbus holding register raw value.
        /// </summary>
        private uint Read32bitReg(uint RegisterAddr)
        {
            // The first register returned is the high word, as Modbus_16bitRegsTo32bitReg expects.
            ushort[] RetVal = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(RegisterAddr), 2);
            return Modbus_16bitRegsTo32bitReg(RetVal[0], RetVal[1]);
        }
  
        /// <summary>
        /// Writes a 32-bit Modbus holding register raw value.
        /// </summary>
        private void Write32bitReg(uint RegisterAddr, uint RegisterValue)
        {
            ushort[] Data = new ushort[2];

            // Splits the value into high and low words in register order, mirroring Read32bitReg.
            Modbus_32bitregTo16bitRegs(RegisterValue, ref Data[0], ref Data[1]);
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(RegisterAddr), Data);
        }
       
        /// <summary>
        /// Reads a Modbus holding register bit value.
        /// </summary>
        private bool ReadRegisterBit(int RegisterAddr, int BitPosition)
        {
            // Only the low word (the second register) is tested, so BitPosition is meaningful from
            // 0 to 15.
            ushort[] RetVal = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(RegisterAddr), 2);
            ushort LSW = RetVal[1];

            if ((LSW & (1 << BitPosition)) != 0) return true;
            else return false;
        }


        /// <summary>
        /// Writes a Modbus holding register bit value.
        /// </summary>
        private void WriteRegisterBit(int RegisterAddr, int BitPosition, bool Value)
        {
            // Read-modify-write of both words; only the low word changes, and the high word is
            // written back as read.
            ushort[] RetVal = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(RegisterAddr), 2);
            
            if (Value == false)            
                RetVal[1] = Convert.ToUInt16(RetVal[1] & ~(1 << BitPosition));
            else
                RetVal[1] |= Convert.ToUInt16(1 << BitPosition);
            
            modbusInterface.WriteMultipleRegisters(Convert.ToUInt16(RegisterAddr), RetVal);
        }
       
        /// <summary>
        /// Converts two Modbus holding registers to a 32 bit register value.
        /// </summary>
        private uint Modbus_16bitRegsTo32bitReg(ushort MSB, ushort LSB)
        {
            // Example: 0x0001 and 0x0002 give 0x00010002.
            return (Convert.ToUInt32(MSB) << 16) + Convert.ToUInt32(LSB);
        }

        /// <summary>
        /// Converts a 32-bit value into two 16 bits holding register values.
        /// </summary>
        private void Modbus_32bitregTo16bitRegs(uint Reg, ref ushort MSB, ref ushort LSB)
        {
            MSB = Convert.ToUInt16((Reg >> 16) & 0xFFFF);
            LSB = Convert.ToUInt16(Reg & 0xFFFF);
        }


        /* Update memory Functions */
        public void Update_Start()
        {
            // The command goes in the low word with the high word 0; Update_ErrorReceived reads
            // that same low word back.
            ushort[] data = { 0, UPDATE_MEM_CMD_START_UPDATE };
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, data);
        }
        public void Update_Finished()
        {
            ushort[] data = { 0, UPDATE_MEM_CMD_UPDATE_FINISHED };
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, data);
        }
        public void Verify_Start()
        {
            ushort[] data = { 0, UPDATE_MEM_CMD_START_VERIFY };
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, data);
        }
        public void Verify_Finished()
        {
            ushort[] data = { 0, UPDATE_MEM_CMD_VERIFY_FINISHED };
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, data);
        }
        public bool Update_ErrorReceived()
        {
            ushort[] rx_data = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(UPDATE_COMMAND_MODBUS_REG), 2);
            // True only when the low word equals 0xFF; any other value, including a pending
            // command, gives false.
            if (rx_data[1] == UPDATE_MEM_CMD_ERROR)
                return true;
            else
                return false;
        }
        public void Update_ProgramData(uint Addr, List<byte> Data)
        {
            int i, j;
            ushort[] AddrToSend = new ushort[2];
            // The address is sent high word first, and the data block follows in a separate write.
            AddrToSend[0] = (ushort)(Addr >> 16);
            AddrToSend[1] = (ushort)(Addr & 0xFFFF);

            modbusInterface.WriteMultipleRegisters(UPDATE_ADDR_MODBUS_REG, AddrToSend);

            // Packs bytes big-endian in pairs, so 0x12, 0x34 become 0x1234; with an odd count, the
            // last byte is not sent.
            ushort[] tx_data = new ushort[Data.Count / 2];
            j = 0;
            for (i = 0; i < (Data.Count / 2); i++)
            {
                tx_data[i] = Convert.ToUInt16(Data[j] << 8);
                tx_data[i] += Convert.ToUInt16(Data[j+1]);
                j = j + 2;
            }
            modbusInterface.WriteMultipleRegisters(UPDATE_DATA_MODBUS_REG, tx_data);
        }
        public void Update_ReadData(uint Addr, ref List<byte> Data)
        {
            int i;
            ushort[] AddrToSend = new ushort[2];
            AddrToSend[0] = (ushort)(Addr >> 16);
            AddrToSend[1] = (ushort)(Addr & 0xFFFF);

            modbusInterface.WriteMultipleRegisters(UPDATE_ADDR_MODBUS_REG, AddrToSend);

            // Always reads 64 registers (128 bytes), whatever the caller needs.
            ushort[] rx_data = modbusInterface.ReadHoldingRegisters(Convert.ToUInt16(UPDATE_DATA_MODBUS_REG), 64);
            // Appends to Data without clearing it. Each register pair is emitted low word first
            // and each word low byte first, so 0x1122 then 0x3344 yield 0x44, 0x33, 0x22, 0x11.
            for (i = 0; i < 64; i += 2)
            {
                Data.Add((byte)(rx_data[i + 1] & 0xFF));
                Data.Add((byte)((rx_data[i + 1] >> 8) & 0xFF));
                Data.Add((byte)(rx_data[i] & 0xFF));
                Data.Add((byte)((rx_data[i] >> 8) & 0xFF));
            }
        }
        public void Update_Unlock()
        {
            // Makes two back-to-back writes, CODE1 then CODE2, reusing the same array for the
            // second.
            ushort[] tx_data = { 0, UPDATE_MEM_CMD_UNLOCK_CODE1 };
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, tx_data);
            tx_data[1] = UPDATE_MEM_CMD_UNLOCK_CODE2;
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, tx_data);
        }
        public void Update_LoadGoldImage()
        {
            // The gold-image command is preceded by the unlock sequence; Update_LoadFieldImage
            // sends its command without it.
            Update_Unlock();
            ushort[] tx_data = { 0, UPDATE_MEM_CMD_LOAD_GOLD_IMAGE };
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, tx_data);
        }
        public void Update_LoadFieldImage()
        {
            ushort[] tx_data = { 0, UPDATE_MEM_CMD_LOAD_FIELD_IMAGE };
            modbusInterface.WriteMultipleRegisters(UPDATE_COMMAND_MODBUS_REG, tx_data);
        }

    }
}
