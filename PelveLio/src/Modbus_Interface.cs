/*
 * Puts Modbus register reads and writes behind one interface, with two back-ends chosen at
 * construction. With usePipe set, Connect and the register calls go through P/Invoke to a native
 * Modbus library whose context is kept in modbusPtr. Otherwise they use NModbus masters, either
 * RTU over a SerialPort or IP over a TcpClient; NConnect picks one and records it in isTCPIP.
 * Connect must succeed before any read, write or timeout call, and Disconnect releases whichever
 * back-end was used.
 */
using Modbus;
using Modbus.Device;
using System;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace PelveLio {
    public class Modbus_Interface {
        private bool _UsingPipe;

        /// <summary>
        /// Port name or host, as passed to Connect.
        /// </summary>
        private string _SerialCOMPort;
        private int _SerialBaudrate;
        private bool _Connected;
        private SerialPort _serialPort;
        private TcpClient _tcpClient;
        private IModbusSerialMaster _masterRTU;
        private byte _masterRTU_nodeAddr;
        /// <summary>
        /// Set by NConnect; on the managed path it selects the IP master over the RTU master.
        /// </summary>
        public bool isTCPIP;
        private ModbusIpMaster _ipMaster;
        /// <summary>
        /// Applied to the RTU transport only while NConnect runs, so set these before Connect;
        /// after that use SetReadTimeout and SetWriteTimeout.
        /// </summary>
        public int modbus_rtu_WriteTimeout = 1000;
        public int modbus_rtu_ReadTimeout = 1000;

        /// <summary>
        /// Native context from modbus_new_rtu or modbus_new_tcp, set to IntPtr.Zero by MDisconnect.
        /// </summary>
        IntPtr modbusPtr;


        // create a context for tcp connections
        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr modbus_new_tcp(IntPtr ip, int port);

        // create a context for rtu connections
        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr modbus_new_rtu(IntPtr ctx, int baud, char parity, int data_bit, int stop_bit);

        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int modbus_connect(IntPtr ctx);

        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int modbus_close(IntPtr ctx);

        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int modbus_free(IntPtr ctx);

        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int modbus_set_slave(IntPtr ctx, int slave);

        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int modbus_read_registers(IntPtr ctx, int addr, int nb, UInt16[] dest);

        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int modbus_write_registers(IntPtr ctx, int addr, int nb, UInt16[] data);

        /// <summary>
        /// Takes seconds and microseconds as separate arguments.
        /// </summary>
        [DllImport("modbus_2019.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int modbus_set_response_timeout(IntPtr ctx, uint to_sec, uint to_usec);

        public Modbus_Interface(bool usePipe) {
            _UsingPipe = usePipe;
        }

        public bool Connected {
            get { return (_Connected); }
        }

        public IModbusSerialMaster MasterRTU {
            get { return (_masterRTU); }
        }

        /// <summary>
        /// Unit id sent with each managed request. The native path fixes the node at connect time,
        /// so changing this later affects only the managed path.
        /// </summary>
        public byte MasterRTU_NodeAddress {
            get { return (_masterRTU_nodeAddr); }
            set { _masterRTU_nodeAddr = value; }
        }

        public string SerialCOMPort {
            get { return (_SerialCOMPort); }
        }

        public int SerialBaudrate {
            get { return (_SerialBaudrate); }
        }

        /// <summary>
        /// A name containing "COM" opens a serial port at 8 data bits, no parity and one stop bit.
        /// Any other name is taken as a host and connected on TCP port 502, the standard Modbus TCP
        /// port, with five-second timeouts. A serial open failure returns false, while the
        /// TcpClient constructor throws if it cannot connect.
        /// </summary>
        private bool NConnect(string SerialCOMPort, int SerialBaudrate, byte ModbusAddressNode) {
            _SerialCOMPort = SerialCOMPort;
            _SerialBaudrate = SerialBaudrate;

            if(_SerialCOMPort.Contains("COM")) {
                _serialPort = new SerialPort(_SerialCOMPort, _SerialBaudrate, Parity.None, 8, StopBits.One);
                try {
                    _serialPort.Open();
                } catch {
                    return (false);
                }

                _masterRTU = ModbusSerialMaster.CreateRtu(_serialPort);
                _masterRTU.Transport.WriteTimeout = modbus_rtu_WriteTimeout;
                _masterRTU.Transport.ReadTimeout = modbus_rtu_ReadTimeout;
                isTCPIP = false;
            } else {
                _tcpClient = new TcpClient(_SerialCOMPort, 502);
                _tcpClient.ReceiveTimeout = 5000;
                _tcpClient.SendTimeout = 5000;
                _ipMaster = ModbusIpMaster.CreateIp(_tcpClient);
                isTCPIP = true;
            }

            _Connected = true;
            _masterRTU_nodeAddr = ModbusAddressNode;

            return (true);
        }

        /// <summary>
        /// Releases each object that was created and always returns true.
        /// </summary>
        private bool NDisconnect() {
            if(_masterRTU != null)
                _masterRTU.Dispose();

            if(_serialPort != null) {
                _serialPort.Close();
                _serialPort.Dispose();
            }

            if(_ipMaster != null)
                _ipMaster.Dispose();

            if(_tcpClient != null)
                _tcpClient.Close();

            _Connected = false;

            return (true);
        }

        /// <summary>
        /// A name starting with "COM" becomes a device path, so COM12 gives \\.\COM12. A name
        /// without "COM" is passed as the TCP address, and one with "COM" elsewhere gets a \\
        /// prefix. Substring(0,3) needs at least three characters.
        /// </summary>
        private bool MConnect(string serialPort, int baudrate, byte node) {
            bool isTCP = false;
            string port;

            if(serialPort.Substring(0,3) == "COM") {
                port = string.Format(@"\\.\{0}", serialPort);
            } else if(!serialPort.Contains("COM")) {
                port = serialPort;
                isTCP = true;
            } else {
                port = string.Format(@"\\{0}", serialPort);
            }

            // This unmanaged copy of the name is freed on every return path below.
            IntPtr port_name = Marshal.StringToHGlobalAnsi(port);

            if(!isTCP) {
                modbusPtr = modbus_new_rtu(port_name, baudrate, 'N', 8, 1);
            } else {
                modbusPtr = modbus_new_tcp(port_name, 27);
            }

            // On failure the context is closed and freed before returning false.
            if(0 > modbus_set_slave(modbusPtr, node)) {
                Marshal.FreeHGlobal(port_name);
                MDisconnect();
                return (false);
            }

            int res = modbus_connect(modbusPtr);

            bool _bConnected;
            if(res < 0 || res == 0xFFFFFFFF) {
                _bConnected = false;
            } else {
                _bConnected = true;
            }

            if(!_bConnected) {
                Marshal.FreeHGlobal(port_name);
                MDisconnect();
                return (false);
            }

            _Connected = true;
            _SerialBaudrate = baudrate;
            _SerialCOMPort = serialPort;
            _masterRTU_nodeAddr = node;

            Marshal.FreeHGlobal(port_name);

            return (true);
        }

        /// <summary>
        /// Closes and frees the native context; any exception is caught and reported as false.
        /// </summary>
        private bool MDisconnect() {
            try { 
                modbus_close(modbusPtr);
                modbus_free(modbusPtr);
                modbusPtr = IntPtr.Zero;
                _Connected = false;
            } catch(Exception) {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Dispatches to the back-end chosen at construction.
        /// </summary>
        public bool Connect(string SerialCOMPort, int SerialBaudrate, byte ModbusAddressNode) {
            if(_UsingPipe)
                return (MConnect(SerialCOMPort, SerialBaudrate, ModbusAddressNode));
            else
                return (NConnect(SerialCOMPort, SerialBaudrate, ModbusAddressNode));
        }

        public bool Disconnect() {
            if(_UsingPipe)
                return (MDisconnect());
            else
                return (NDisconnect());
        }

        /// <summary>
        /// Reads two registers per native call and copies them into uRet. For an odd count the last
        /// call still reads two and keeps one, so 5 registers take calls at offsets +0, +2 and +4,
        /// the last reading +4 and +5. Every call runs even after a failure, and the result is
        /// false if any call returned a negative value. A count of 0 gives an empty array and true.
        /// </summary>
        private bool MReadRegister(UInt16 uOffset, int nRegsToRead, out UInt16[] uRet) {
            bool bStatus = true;
            uRet = new UInt16[nRegsToRead];

            if(bStatus) {
                // read 2 registers at a time
                for(int i = 0; i < nRegsToRead; i += 2) {
                    UInt16[] _tmpRet = new UInt16[2];
                    bStatus &= 0 <= modbus_read_registers(modbusPtr, uOffset + i, 2, _tmpRet);
                    uRet[i] = _tmpRet[0];
                    if(i + 1 < nRegsToRead)
                        uRet[i + 1] = _tmpRet[1];
                }
            }
            
            return (bStatus);
        }

        /// <summary>
        /// Writes all registers in one native call; returns false when that call returns a negative
        /// value.
        /// </summary>
        private bool MWriteRegisters(UInt16 uOffset, int nRegistersToWrite, UInt16[] uValues) {
            bool bStatus = true;

            if(bStatus) {
                bStatus &= (0 <= modbus_write_registers(modbusPtr, uOffset, nRegistersToWrite, uValues));
            }

            return (bStatus);
        }

        /// <summary>
        /// On the native path a failed read becomes an IOException; on the managed path the NModbus
        /// masters raise their own exceptions.
        /// </summary>
        public UInt16[] ReadHoldingRegisters(UInt16 uOffset, UInt16 nSize) {
            if(_UsingPipe) {
                UInt16[] uRet;
                // A failed native read is an error, as it is for the NModbus masters.
                if(!MReadRegister(uOffset, nSize, out uRet))
                    throw new System.IO.IOException("Modbus read failed");
                return (uRet);
            } else if(isTCPIP) {
                return (_ipMaster.ReadHoldingRegisters(_masterRTU_nodeAddr, uOffset, nSize));
            } else { 
                return (_masterRTU.ReadHoldingRegisters(_masterRTU_nodeAddr, uOffset, nSize));
            }
                
        }

        public void WriteMultipleRegisters(UInt16 uOffset, UInt16[] hValues) {
            if(_UsingPipe) {
                if(!MWriteRegisters(uOffset, hValues.Length, hValues))
                    throw new System.IO.IOException("Modbus write failed");
            } else if(isTCPIP) {
                _ipMaster.WriteMultipleRegisters(_masterRTU_nodeAddr, uOffset, hValues);
            } else {
                _masterRTU.WriteMultipleRegisters(_masterRTU_nodeAddr, uOffset, hValues);
            }
        }

        /// <summary>
        /// On the native path this shares MReadRegister, and so modbus_read_registers, with
        /// ReadHoldingRegisters.
        /// </summary>
        public UInt16[] ReadInputRegisters(UInt16 startAddress, UInt16 numberOfPoints) {
            if(_UsingPipe) {
                UInt16[] uRet;
                if(!MReadRegister(startAddress, numberOfPoints, out uRet))
                    throw new System.IO.IOException("Modbus read failed");
                return (uRet);
            } else if(isTCPIP) {
                return (_ipMaster.ReadInputRegisters(_masterRTU_nodeAddr, startAddress, numberOfPoints));
            } else {
                return (_masterRTU.ReadInputRegisters(_masterRTU_nodeAddr, startAddress, numberOfPoints));
            }
        }

        /// <summary>
        /// Timeout is in milliseconds. The managed serial path sets its transport directly and the
        /// managed TCP path changes nothing. The native path sets the response timeout in whole
        /// seconds, so 1500 gives 1 s and 999 gives 0 s. Always returns true.
        /// </summary>
        public bool SetReadTimeout(int timeout) {
            if(!_UsingPipe) {
                if(!isTCPIP)
                    MasterRTU.Transport.ReadTimeout = timeout;
            } else
                modbus_set_response_timeout(modbusPtr, (uint)timeout / 1000, 0);

            return (true);
        }

        /// <summary>
        /// On the native path this sets the same response timeout as SetReadTimeout, so whichever
        /// runs later takes effect.
        /// </summary>
        public bool SetWriteTimeout(int timeout) {
            if(!_UsingPipe) {
                if(!isTCPIP)
                    MasterRTU.Transport.WriteTimeout = timeout;
            } else
                modbus_set_response_timeout(modbusPtr, (uint)timeout / 1000, 0);

            return (true);
        }
    }
}
