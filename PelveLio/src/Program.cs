/*
 * Starts the Form_Update window, taking its name and Modbus node id from the command line. Three
 * arguments give the name args[2],args[0] and the id args[1]; two give the name args[0] and the id
 * args[1]; any other count uses "Default" and 1. An id that does not parse as a byte (0 to 255)
 * prints a message and no form opens.
 */
using System;
using System.Windows.Forms;

namespace PelveLio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //the default parameters
            //args[0] is for the name, and args[1] is for modbusId
            if (args.Length == 3)
            {
                // Example: arguments "A", "5", "B" give the name "B,A" and node 5.
                string name = args[2] + "," + args[0];
                byte modbusId;
                if (!byte.TryParse(args[1], out modbusId))
                {
                    Console.WriteLine("modbusId needs to be an integer");
                }
                else
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form_Update(name, modbusId));
                }
            }
            else if (args.Length == 2)
            {
                string name = args[0];
                byte modbusId;
                if (!byte.TryParse(args[1], out modbusId))
                {
                    Console.WriteLine("modbusId needs to be an integer");
                }
                else
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form_Update(name, modbusId));
                }
            }else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form_Update("Default", 1));
            }
        }
    }
}
