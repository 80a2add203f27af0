// Stand-in for NModbus4, the Modbus master library of PelveLio (no registry here serves it). Written from
// PelveLio's calls only: an RTU master over a SerialPort (frames with CRC-16) and a TCP master over a TcpClient
// (frames with the MBAP header), each reading holding registers (function 3), input registers (function 4) and
// writing multiple registers (function 16). An exception reply raises ModbusException; no reply in time raises
// the port's TimeoutException or the socket's IOException.
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;

namespace Modbus
{
    /// <summary>The slave answered with an exception reply.</summary>
    public class ModbusException : Exception
    {
        public readonly byte FunctionCode;
        public readonly byte ExceptionCode;

        public ModbusException(byte functionCode, byte exceptionCode)
            : base(string.Format("Modbus exception reply to function {0}: exception code {1}", functionCode, exceptionCode))
        {
            FunctionCode = functionCode;
            ExceptionCode = exceptionCode;
        }
    }

    /// <summary>Sends one request PDU (function code and data) to a slave and returns the reply PDU.</summary>
    public abstract class ModbusTransport : IDisposable
    {
        public abstract int ReadTimeout { get; set; }
        public abstract int WriteTimeout { get; set; }

        internal abstract byte[] Exchange(byte slaveAddress, byte[] request);

        public abstract void Dispose();

        protected static void ReadExactly(Func<byte[], int, int, int> read, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = read(buffer, offset, count);
                if (n <= 0)
                    throw new IOException("Connection closed by the slave");
                offset += n;
                count -= n;
            }
        }

        /// <summary>Throws for an exception reply or a reply to another function.</summary>
        protected static byte[] CheckReply(byte[] request, byte[] reply)
        {
            if (reply[0] == (request[0] | 0x80))
                throw new ModbusException(request[0], reply[1]);
            if (reply[0] != request[0])
                throw new IOException(string.Format("Reply to function {0} received for function {1}", reply[0], request[0]));
            return reply;
        }
    }

    /// <summary>RTU frames: slave address, PDU, CRC-16 (polynomial 0xA001, low byte first).</summary>
    class RtuTransport : ModbusTransport
    {
        private readonly SerialPort port;

        public RtuTransport(SerialPort port)
        {
            this.port = port;
        }

        public override int ReadTimeout { get { return port.ReadTimeout; } set { port.ReadTimeout = value; } }
        public override int WriteTimeout { get { return port.WriteTimeout; } set { port.WriteTimeout = value; } }

        static ushort Crc16(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        internal override byte[] Exchange(byte slaveAddress, byte[] request)
        {
            byte[] frame = new byte[request.Length + 3];
            frame[0] = slaveAddress;
            Array.Copy(request, 0, frame, 1, request.Length);
            ushort crc = Crc16(frame, request.Length + 1);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);

            port.DiscardInBuffer();
            port.Write(frame, 0, frame.Length);

            // Address and function code; the function code tells how long the rest of the frame is.
            byte[] reply = new byte[260];
            ReadExactly(port.Read, reply, 0, 2);
            int have = 2, total = 8;
            if ((reply[1] & 0x80) != 0)
                total = 5;
            else if (reply[1] == 3 || reply[1] == 4)
            {
                ReadExactly(port.Read, reply, 2, 1);
                have = 3;
                total = 5 + reply[2];
            }
            ReadExactly(port.Read, reply, have, total - have);

            if (Crc16(reply, total - 2) != (reply[total - 2] | reply[total - 1] << 8))
                throw new IOException("Reply with a wrong CRC");
            if (reply[0] != slaveAddress)
                throw new IOException(string.Format("Reply from slave {0} received for slave {1}", reply[0], slaveAddress));

            byte[] pdu = new byte[total - 3];
            Array.Copy(reply, 1, pdu, 0, pdu.Length);
            return CheckReply(request, pdu);
        }

        public override void Dispose()
        {
            port.Dispose();
        }
    }

    /// <summary>TCP frames: MBAP header (transaction id, protocol 0, length, unit id), then the PDU.</summary>
    class IpTransport : ModbusTransport
    {
        private readonly TcpClient client;
        private ushort transactionId;

        public IpTransport(TcpClient client)
        {
            this.client = client;
        }

        public override int ReadTimeout { get { return client.ReceiveTimeout; } set { client.ReceiveTimeout = value; } }
        public override int WriteTimeout { get { return client.SendTimeout; } set { client.SendTimeout = value; } }

        internal override byte[] Exchange(byte slaveAddress, byte[] request)
        {
            NetworkStream stream = client.GetStream();
            ushort id = ++transactionId;
            byte[] frame = new byte[request.Length + 7];
            frame[0] = (byte)(id >> 8);
            frame[1] = (byte)id;
            frame[4] = (byte)((request.Length + 1) >> 8);
            frame[5] = (byte)(request.Length + 1);
            frame[6] = slaveAddress;
            Array.Copy(request, 0, frame, 7, request.Length);
            stream.Write(frame, 0, frame.Length);

            // A late reply to an earlier request that timed out is read and dropped.
            while (true)
            {
                byte[] header = new byte[7];
                ReadExactly(stream.Read, header, 0, 7);
                int length = header[4] << 8 | header[5];
                if (length < 2)
                    throw new IOException("Reply with a wrong MBAP length");
                byte[] pdu = new byte[length - 1];
                ReadExactly(stream.Read, pdu, 0, pdu.Length);
                if ((header[0] << 8 | header[1]) == id)
                    return CheckReply(request, pdu);
            }
        }

        public override void Dispose()
        {
            client.Close();
        }
    }
}

namespace Modbus.Device
{
    /// <summary>A master on a serial line.</summary>
    public interface IModbusSerialMaster : IDisposable
    {
        ModbusTransport Transport { get; }
        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
    }

    /// <summary>Builds the register requests and reads the replies, whatever the transport.</summary>
    public abstract class ModbusMaster : IDisposable
    {
        protected ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; private set; }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(3, slaveAddress, startAddress, numberOfPoints);
        }

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(4, slaveAddress, startAddress, numberOfPoints);
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            byte[] request = new byte[6 + data.Length * 2];
            request[0] = 16;
            request[1] = (byte)(startAddress >> 8);
            request[2] = (byte)startAddress;
            request[3] = (byte)(data.Length >> 8);
            request[4] = (byte)data.Length;
            request[5] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                request[6 + i * 2] = (byte)(data[i] >> 8);
                request[7 + i * 2] = (byte)data[i];
            }
            byte[] reply = Transport.Exchange(slaveAddress, request);
            if (reply.Length != 5 || (reply[1] << 8 | reply[2]) != startAddress || (reply[3] << 8 | reply[4]) != data.Length)
                throw new IOException("Wrong reply to write multiple registers");
        }

        private ushort[] ReadRegisters(byte function, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            byte[] request = { function, (byte)(startAddress >> 8), (byte)startAddress, (byte)(numberOfPoints >> 8), (byte)numberOfPoints };
            byte[] reply = Transport.Exchange(slaveAddress, request);
            if (reply.Length < 2 || reply[1] != numberOfPoints * 2 || reply.Length != 2 + reply[1])
                throw new IOException("Wrong reply length to a register read");
            ushort[] registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                registers[i] = (ushort)(reply[2 + i * 2] << 8 | reply[3 + i * 2]);
            return registers;
        }

        public void Dispose()
        {
            Transport.Dispose();
        }
    }

    /// <summary>Modbus RTU master on a serial port.</summary>
    public class ModbusSerialMaster : ModbusMaster, IModbusSerialMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(new RtuTransport(serialPort));
        }
    }

    /// <summary>Modbus TCP master on a connected TcpClient.</summary>
    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(new IpTransport(tcpClient));
        }
    }
}
