// The driver host's part, on the stand-ins: creates the entity, prints what it reports, and reads
// lines from standard input:
//   config NAME VALUE        applies a configuration value
//   command ID [ARGUMENT]    runs an entity command by its Id (for mediaDevice:route, a node id)
//   end                      disposes the entity and stops
// Any other line goes to the console commands that the entity registered.
using System;
using System.Collections.Generic;
using System.Linq;
using CleanAppleTV;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.SimplSharp;
using StandIns;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            StandInTextTable.Fill();
            string dataDirectory = args.Length > 0 ? args[0] : System.IO.Path.Combine(Environment.CurrentDirectory, "driver-data");
            AppleTvV2Entity entity = new AppleTvV2Entity(new DriverControllerCreationArgs(dataDirectory), new DriverImplementationResources());
            entity.PropertyChanged += (id, value) => Console.WriteLine("Property " + id + " = " + value);
            Console.WriteLine("Driver up; type config, command, a console command, or end.");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "end")
            {
                try
                {
                    Run(entity, line.Trim());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Host: " + (ex.InnerException ?? ex).Message);
                }
            }
            entity.Dispose();
        }

        private static void Run(AppleTvV2Entity entity, string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "config")
            {
                ConfigurationItemErrors errors = entity.ConfigurationController.ApplyConfiguration(
                    DataDrivenConfigurationController.ApplyConfigurationAction.ApplyToRuntime, "host",
                    new Dictionary<string, DriverEntityValue?> { { words[1], new DriverEntityValue(words[2]) } });
                Console.WriteLine(errors == null ? "Host: applied " + words[1] : "Host: refused " + words[1]);
            }
            else if (words.Length >= 2 && words[0] == "command")
            {
                object argument = words.Length > 2 ? words[2] : null;
                if (words[1] == "mediaDevice:route" && argument != null)
                {
                    argument = new Dictionary<string, MediaDeviceActiveRoute>
                    {
                        { entity.MediaDeviceAvailableRoutes.Keys.First(), new MediaDeviceActiveRoute(words[2], words[2]) }
                    };
                }
                Console.WriteLine(entity.RunCommand(words[1], argument) ? "Host: ran " + words[1] : "Host: no command " + words[1]);
            }
            else if (line.Length > 0)
            {
                string answer = CrestronConsole.RunLine(line);
                Console.WriteLine(answer == null ? "Host: no console command " + words[0] : string.Empty);
            }
        }
    }
}
