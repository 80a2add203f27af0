/*
 * Wraps a SerialPort opened at 8 data bits, no parity and one stop bit for exchanging text
 * commands. Connect stores the settings, closes any earlier port and opens a new one. SendCommand
 * writes a string, waits a fixed second, and returns whatever bytes have arrived by then.
 */
using System.IO.Ports;
using System.Threading;

namespace PelveLio
{
    class GALTEZA_Serial_ASCII
    {
        private SerialPort _serialPort;
        private string _SerialCOMPort;
        private int _SerialBaudrate;
        private bool _Connected;

        public GALTEZA_Serial_ASCII()
        {            
        }

        public bool Connected
        {
            get { return _Connected; }
        }

        public string SerialCOMPort
        {
            get { return _SerialCOMPort; }
        }

        public int SerialBaudrate
        {
            get { return _SerialBaudrate; }
        }
        
        public bool Connect(string SerialCOMPort, int SerialBaudrate)
        {
            _SerialCOMPort = SerialCOMPort;
            _SerialBaudrate = SerialBaudrate;

            // A port still open from an earlier Connect is closed first.
            Disconnect();
            _serialPort = new SerialPort(_SerialCOMPort, _SerialBaudrate, System.IO.Ports.Parity.None, 8, StopBits.One);
            
            try 
            { 
                _serialPort.Open(); 
            }
            catch 
            { 
                // When opening fails, _Connected stays false.
                return false; 
            }
                
            _Connected = true;

            return true;
        }
    
        public bool Disconnect()
        {
            if( _serialPort != null )
            {
                _serialPort.Close();
                _serialPort.Dispose();
            }

            _Connected = false;

            return true;
        }

        public bool SendCommand( string Command, out string Response )
        {
            // Needs a successful Connect first, because _serialPort is only created there.
            _serialPort.Write( Command );

            // The fixed wait is the only framing, so bytes arriving later stay buffered and are
            // read at the start of the next response.
            Thread.Sleep( 1000 );

            int DataCount = _serialPort.BytesToRead;
            Response = "";
            for( int i=0; i<DataCount; i++ ) 
            {
                // Each byte becomes one char directly, with no text decoding.
                Response += ((char)_serialPort.ReadByte()).ToString();
            }

            return true;
        }



    }
}
