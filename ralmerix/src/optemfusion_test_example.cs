/*
 * Runs a fixed console walkthrough of the device server through MivanexFusion_Demo. It asks for a
 * port, points the client at localhost on that port, and then sends status, homing, LED and
 * relative-move commands one after another. After each call, Main checks the HTTP status, prints
 * the raw JSON, passes it to TryToDeserializeContent and hands the resulting list to
 * DisplayResults. A non-OK status jumps straight to the exit prompt, and a thrown exception is
 * printed before reaching the same prompt. Fixed Thread.Sleep pauses follow the homing calls and
 * the moves, giving the motor time before the next command.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Newtonsoft.Json;

namespace ralmerix
{

    /// @brief
    /// OPTEMFUSION API test example
    class optemfusion_test_example
    {

        /** @brief
            Attemp to deserialize the response.
            @param[in]             content     string that need to deserialize
            @param[out]            output      deserialized data
        */
        static void TryToDeserializeContent(string content, out List<object> output)
        {
            // The list is created before the try, so the caller gets a list in every path; when
            // the catch path runs it stays empty, and the following DisplayResults call prints
            // nothing for that response.
            output = new List<object>();

            try
            {
                // Each request body begins with '[', so it is a one-element JSON array and the
                // reply is read as a list of responses.
                List<MivanexFusion_JsonResponse> JsonResults = JsonConvert.DeserializeObject<List<MivanexFusion_JsonResponse>>(content);

                // Each result has passed through CustomConverter. An integer token becomes its
                // text, so 0 becomes "0", and a JSON object becomes a Dictionary<string,string>;
                // any other token yields null.
                foreach (MivanexFusion_JsonResponse JsonResult in JsonResults)
                {
                    // A null result covers a missing result as well as any token type that
                    // CustomConverter does not map, and all of those entries are handled as error
                    // replies.
                    if (JsonResult.result != null)
                    {//for response without error

                        // The value added is either integer text or a string dictionary, the two
                        // shapes that DisplayResults tells apart.
                        output.Add(JsonResult.result);
                    }
                    else
                    {//with error

                        // The error object is added so the list keeps one entry per response, in
                        // the order of the reply.
                        output.Add(JsonResult.errResponse);
                    }
                }
            }
            catch (JsonSerializationException)
            {
                // Json.NET throws JsonSerializationException when the reply is a single JSON
                // object rather than an array. The same text is therefore read again as one
                // response, and its error fields are printed here instead of being added to
                // output.
                MivanexFusion_JsonResponse JsonResult = JsonConvert.DeserializeObject<MivanexFusion_JsonResponse>(content);
                Console.WriteLine("Code:{0}\nData:{1}\nMessage:{2}\nSource:{3}",
                                    JsonResult.errResponse.code, JsonResult.errResponse.data, JsonResult.errResponse.message, JsonResult.errResponse.source);
                // Returns with output still empty, so the caller's DisplayResults call adds
                // nothing after this printout.
                return;
            }
        }

        /** @brief
            Display the deserialized data on the console.
            @param[in]             lContent     deserialized data
        */
        static void DisplayResults(List<object> lContent)
        {
            // With an empty list the header is skipped as well, so nothing at all is printed.
            if (lContent.Count > 0)
            {
                Console.WriteLine("Result(s) >> ");
                foreach (object JsonResult in lContent)
                {
                    // An exact type comparison picks how each entry is printed. Dictionaries print
                    // one key:value line per pair, error objects print their four fields, and
                    // anything else is taken to be integer text from CustomConverter.
                    if (JsonResult.GetType() == typeof(Dictionary<string, string>))
                    {
                        foreach (KeyValuePair<string, string> kvResul in (Dictionary<string, string>)JsonResult)
                        {
                            Console.WriteLine("{0}:{1}", kvResul.Key, kvResul.Value);
                        }
                    }
                    else if (JsonResult.GetType() == typeof(MivanexFusion_JsonErrorResponse))
                    {
                        MivanexFusion_JsonErrorResponse ErrResult = (MivanexFusion_JsonErrorResponse)JsonResult;
                        // The four fields go on separate lines, in the same layout as the catch
                        // path in TryToDeserializeContent.
                        Console.WriteLine("Code:{0}\nData:{1}\nMessage:{2}\nSource:{3}",
                                            ErrResult.code, ErrResult.data, ErrResult.message, ErrResult.source);
                    }
                    else
                    {
                        // Integers arrive from CustomConverter as strings, so the text is parsed
                        // back before printing; for example "0" prints as 0.
                        Console.WriteLine("{0}", int.Parse(JsonResult.ToString()));
                    }
                }
            }
        }


        /** @brief
            Main
        */
        static void Main(string[] args)
        {
            Console.WriteLine("C# example for OPTEMFUSION SDK, Press any key to continue ... \n");
            // Blocks until a key is pressed, so no request goes out before the operator continues.
            Console.ReadKey();

            Console.WriteLine("Please enter the server port number:\n");
            string address = Console.ReadLine();
            MivanexFusion_Demo MivanexFusion_API = new MivanexFusion_Demo("http://localhost:" + address);
            
            try
            {

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Get System Status ... ");
                HttpStatusCode eCode = new HttpStatusCode();
                // The method name selects the server-side call. GetStatus sends only the method
                // name and id 1, with no params.
                string Result = MivanexFusion_API.MivanexFusion_GetStatus("System.ISystem.GetStatus", out eCode);
                // Any status other than 200 OK ends the sequence at once by jumping to the exit
                // prompt, so no later motor or LED command is sent.
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                // The raw body is printed before parsing, so it stays visible even if
                // deserialization prints only an error or throws.
                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                List<object> lDesResult;
                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Homing Motor1 ... ");
                // Controller index 0 is passed. The motor addressed comes from the PFABUSMotor1
                // prefix in the method name.
                Result = MivanexFusion_API.MivanexFusion_MotorHome("PFABUSMotor1.IMotion.Home", 0, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                // Pauses three seconds after homing before the LED commands start.
                Thread.Sleep(3000);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED1 to Enable ... ");
                // true is sent as i32LEDEnable 1. The LED is chosen by the method name prefix,
                // LED1 here and LED2 in the next step, and both use index 0.
                Result = MivanexFusion_API.MivanexFusion_IlluminationEnable("PFABUSLED1.IIlluminate.SetProperty", 0, true, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED2 to Enable ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationEnable("PFABUSLED2.IIlluminate.SetProperty", 0, true, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED1 PWM = 50% ... ");
                // 50f is formatted with two decimals in the en-US culture, so the body carries
                // floatCurrentDimmingPrcnt 50.00 whatever the machine's locale is.
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED1.IIlluminate.SetProperty", 0, 50f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED2 PWM = 50% ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED2.IIlluminate.SetProperty", 0, 50f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Move Motor1 -300.5 um ... ");
                // -300.5f is sent as floatDistanceUm -300.5000, with four decimals and a period as
                // separator; the later +300.5 move is sent the same way with the opposite sign.
                Result = MivanexFusion_API.MivanexFusion_MotorMoveRelative("PFABUSMotor1.IMotion.MoveDistanceUm", 0, -300.5f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                //you have to sleep for a while because relative command is non-blocking
                Thread.Sleep(10000);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Get Motor1 Status ... ");
                // Reads the motion status after the wait. The body sends u32MotionStatus as null
                // together with controller index 0, and a returned JSON object is printed as
                // key:value lines.
                Result = MivanexFusion_API.MivanexFusion_GetMotionStatus("PFABUSMotor1.IMotion.GetProperty", 0, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                // Three-second pause before the next group of LED and homing commands.
                Thread.Sleep(3000);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED1 PWM = 100% ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED1.IIlluminate.SetProperty", 0, 100f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED2 PWM = 100% ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED2.IIlluminate.SetProperty", 0, 100f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Homing Motor1 ... ");
                // This homing request follows the -300.5 um move and the LED changes to 100%.
                Result = MivanexFusion_API.MivanexFusion_MotorHome("PFABUSMotor1.IMotion.Home", 0, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                // Waits ten seconds after this homing call, longer than the three-second pauses
                // after the other two homing calls.
                Thread.Sleep(10000);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED1 PWM = 25% ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED1.IIlluminate.SetProperty", 0, 25f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED2 PWM = 25% ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED2.IIlluminate.SetProperty", 0, 25f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Move Motor1 +300.5 um ... ");
                // The positive distance is formatted the same way, as 300.5000, with no sign
                // added.
                Result = MivanexFusion_API.MivanexFusion_MotorMoveRelative("PFABUSMotor1.IMotion.MoveDistanceUm", 0, 300.5f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                //you have to sleep for a while because relative command is non-blocking
                Thread.Sleep(10000);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Get Motor1 status ... ");
                Result = MivanexFusion_API.MivanexFusion_GetMotionStatus("PFABUSMotor1.IMotion.GetProperty", 0, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED1 PWM = 0% ... ");
                // 0f is sent as 0.00, the low end of the 0 - 100 range described for
                // SetPercentage.
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED1.IIlluminate.SetProperty", 0, 0f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED2 PWM = 0% ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationSetPercentage("PFABUSLED2.IIlluminate.SetProperty", 0, 0f, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Homing Motor1 ... ");
                // Third homing request, sent after the +300.5 um move, so it is the last motor
                // command of the run.
                Result = MivanexFusion_API.MivanexFusion_MotorHome("PFABUSMotor1.IMotion.Home", 0, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Thread.Sleep(3000);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED1 to Disable ... ");
                // false is sent as i32LEDEnable 0, switching off the LEDs that were enabled at the
                // start of the run.
                Result = MivanexFusion_API.MivanexFusion_IlluminationEnable("PFABUSLED1.IIlluminate.SetProperty", 0, false, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

                Console.WriteLine("\n*************************************************************");
                Console.WriteLine("Set LED2 to Disable ... ");
                Result = MivanexFusion_API.MivanexFusion_IlluminationEnable("PFABUSLED2.IIlluminate.SetProperty", 0, false, out eCode);
                if (eCode != HttpStatusCode.OK)
                {
                    Console.WriteLine("HTTP Status Code returned: {0}\n", eCode.ToString());
                    goto Deal_with_exception;
                }

                Console.WriteLine("\nRaw Response >> \n" + Result + "\n");

                TryToDeserializeContent(Result, out lDesResult);

                DisplayResults(lDesResult);

            }
            catch (Exception ex)
            {
                // An exception thrown anywhere in the sequence, including while parsing or
                // printing a response, skips the remaining steps. Only its message is printed, and
                // control then falls through to the exit prompt.
                Console.WriteLine("Exception: {0} \n", ex.Message);
            }

        // Reached in three ways: by goto after a non-OK status, by leaving the try after the last
        // step, and after the catch. The exit prompt therefore appears in every case.
        Deal_with_exception:
            //Press any key to exit
            Console.WriteLine("\nPress any key to exit ... \n");
            // Waits for a key so the console output stays visible before the program ends.
            Console.ReadKey();
        }
    }
}
