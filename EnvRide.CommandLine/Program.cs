/*
 * Parses command-line arguments against a Clap descriptor and applies them to one or more EnvRide
 * projects. DoMain declares one project-file argument and six switches, parses the arguments, and
 * then takes one of three paths: it prints help, it hands the parse result to Process, or it
 * prints each parse error. Main turns DoMain's bool into exit code 0 or 1, and any exception also
 * becomes exit code 1. Process receives the same ArgumentInfo and SwitchInfo objects that DoMain
 * declared and uses them to query the parse result. For each project file it deserializes the
 * project, applies switch overrides and placeholders, and then processes the requested
 * environments.
 */
using System;
using System.Linq;
using Clap.Core.ObjectModel;
using EnvRide.Core.ObjectModel;

namespace EnvRide.CommandLine
{
    public class Program
    {
        public static bool DoMain(string[] args)
        {
            // Stays false only when the parse reports errors; printing help and a completed
            // Process both set it to true.
            bool result = false;

            //Descriptor setup

            ClapDescriptor desc = new ClapDescriptor() { SwitchArgumentsIdentifier = '=', SwitchArgumentsSeparator = ',', SwitchMatchCaseSensitive = false, Name="EnvRide CommandLine Tool", Description = "Provides a way to process environments from the command line." };

            // Process loops over every supplied value of this argument, so each project file given
            // is handled with the same switches.
            ArgumentInfo envRideProjArg = new ArgumentInfo("ProjectFile", true, "Path to the EnvRide project you wish to process.");
            desc.Arguments.Add(envRideProjArg);

            // Can be repeated, and each occurrence leads to one proj.Process call. With the
            // descriptor's '=' identifier and ',' separator, an occurrence such as
            // env=Dev,out.config carries the environment name Dev and an output path out.config.
            SwitchInfo envSwt = new SwitchInfo("Environment", "env", false, "Specifies the environment to process.") { CanBeSuppliedMoreThanOnce = true };

            ArgumentInfo envNameArg = new ArgumentInfo("EnvironmentName", true, "Name of the environment to process.", false);
            // Its boolean is false, unlike EnvironmentName's. When this argument is absent,
            // Process passes null as the output path.
            ArgumentInfo outputPathArg = new ArgumentInfo("OutputFilePath", false, "Path to the output file generated from the merge process. If ommited the OutputFilePath property from the environment its used.", false);
            
            envSwt.Arguments.Add(envNameArg);
            envSwt.Arguments.Add(outputPathArg);
            desc.Switches.Add(envSwt);

            // This and the other single-use switches (mask, default environment, encoding) are
            // read in Process with SingleOrDefault, and only their first argument is used.
            SwitchInfo configFileSwt = new SwitchInfo("ConfigFile", "conf", false, "Specifies the config file to process.") { CanBeSuppliedMoreThanOnce = false };
            ArgumentInfo configFileArg = new ArgumentInfo("ConfigFileName", true, "Path to the config file you wish to process.", false);

            configFileSwt.Arguments.Add(configFileArg);
            desc.Switches.Add(configFileSwt);

            SwitchInfo outputPathMaskSwt = new SwitchInfo("OutputPathMask", "mask", false, "Specifies the output path mask.") { CanBeSuppliedMoreThanOnce = false };
            ArgumentInfo maskArg = new ArgumentInfo("Mask", true, "Mask string.", false);

            outputPathMaskSwt.Arguments.Add(maskArg);
            desc.Switches.Add(outputPathMaskSwt);

            SwitchInfo defaultEnvSwt = new SwitchInfo("DefaultEnvironment", "defEnv", false, "Specifies the default environment to be used.") { CanBeSuppliedMoreThanOnce = false };
            ArgumentInfo defEnvNameArg = new ArgumentInfo("DefaultEnvironmentName", true, "Specifies the default environment name.");

            defaultEnvSwt.Arguments.Add(defEnvNameArg);
            desc.Switches.Add(defaultEnvSwt);

            SwitchInfo encSwt = new SwitchInfo("Encoding", "enc", false, "Specifies the encoding to use.") { CanBeSuppliedMoreThanOnce = false };
            ArgumentInfo encNameArg = new ArgumentInfo("EncodingName", true, "Name of the encoding to use.");

            encSwt.Arguments.Add(encNameArg);
            desc.Switches.Add(encSwt);

            // Overrides the descriptor's separators for this switch only: ':' precedes the
            // arguments and '=' splits name from value. For example, p:Server=db01 yields
            // PlaceHolderName Server and PlaceHolderValue db01.
            SwitchInfo placeholderSwt = new SwitchInfo("PlaceHolders", "p", false, "Specifies a placeholder.") { CanBeSuppliedMoreThanOnce = true, ArgumentsIdentifier = ':', ArgumentsSeparator = '=' };
            ArgumentInfo placeholderNameArg = new ArgumentInfo("PlaceHolderName", true, "Name of the placeholder.");
            ArgumentInfo placeholderValueArg = new ArgumentInfo("PlaceHolderValue", true, "Value of the placeholder.");

            placeholderSwt.Arguments.Add(placeholderNameArg);
            placeholderSwt.Arguments.Add(placeholderValueArg);
            desc.Switches.Add(placeholderSwt);

            // Help is checked before HasErrors. Supplying the help switch therefore prints help
            // and returns true even if the same arguments also produced parse errors.
            var parseResult = desc.Parse(args);

            if (parseResult.Result.Switches.WasSwitchSupplied(desc.HelpSwitch))
            {
                Console.WriteLine(desc.GetHelpText());
                result = true;
            }
            else
            {
                if (!parseResult.HasErrors)
                {
                    Process(envRideProjArg, envSwt, configFileSwt, outputPathMaskSwt, defaultEnvSwt, placeholderSwt, encSwt, parseResult);
                    result = true;
                }
                else
                {
                    // result stays false on this path, so Main exits with code 1 after the errors
                    // are listed.
                    Console.WriteLine("Errors were found! (Try using the /{0} switch):", desc.HelpSwitch.Name);

                    foreach (var item in parseResult.Errors)
                    {
                        // The cast exposes ErrorType and Text, which together form each printed
                        // error line.
                        ClapParseMessage msg = (ClapParseMessage)item;

                        Console.WriteLine("- {0}: {1}", msg.ErrorType, msg.Text);
                    }
                }
            }

            return result;
        }
        
        [STAThread]
        public static void Main(string[] args)
        {
            // Echoes every raw argument before parsing, so the exact input appears in the output
            // even when parsing or processing fails.
            Console.WriteLine("*** ENVRIDE ***");
            Console.WriteLine("Processing args:");
            foreach (string item in args)
            {
                Console.WriteLine("- {0}", item);
            }

            // Exceptions from DoMain or Process are reported here on standard error, followed by
            // exit code 1. One example is the ArgumentException that Encoding.GetEncoding throws
            // for an unknown name.
            try
            {
                if (DoMain(args))
                {
                    System.Environment.Exit(0);
                }
                else
                {
                    System.Environment.Exit(1);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Errors occurred!");
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(ex.StackTrace);

                System.Environment.Exit(1);
            }
        }

        /// <summary>
        /// All overrides are applied to the deserialized project before any proj.Process call, so
        /// they affect every environment processed for that project.
        /// </summary>
        private static void Process(ArgumentInfo envRideProjArg, SwitchInfo envSwt, SwitchInfo configFileSwt, SwitchInfo outputPathMaskSwt, SwitchInfo defaultEnvSwt, SwitchInfo placeHoldersSwt, SwitchInfo encSwt, ClapDescriptorParseOperationResult result)
        {
            var envRideProjArgs = result.Result.Arguments.GetSuppliedArguments(envRideProjArg);

            foreach (var item in envRideProjArgs)
            {
                string envRideProjPath = item.Value;
                EnvRideProject proj = EnvRideProject.Deserialize(envRideProjPath);

                // Writing to the output path is enabled only when the output path mask switch is supplied.
                bool enableWritingToOutputPath = false;

                if (result.Result.Switches.WasSwitchSupplied(configFileSwt))
                {
                    // Override the config file path present in the project if its supplied in the command line.
                    Switch swt = result.Result.Switches.GetSuppliedSwitches(configFileSwt).SingleOrDefault();
                    proj.ConfigFilePath = swt.Arguments[0].Value;
                }

                if (result.Result.Switches.WasSwitchSupplied(outputPathMaskSwt))
                {
                    //When true it indicates that the user changed the value, including erasing it.
                    enableWritingToOutputPath = true;

                    // Override the output path mask present in the project if its supplied in the command line.
                    Switch swt = result.Result.Switches.GetSuppliedSwitches(outputPathMaskSwt).SingleOrDefault();
                    proj.OutputPathMask = swt.Arguments[0].Value;
                }

                if (result.Result.Switches.WasSwitchSupplied(defaultEnvSwt))
                {
                    // Override the default environment name present in the project if its supplied in the command line.
                    Switch swt = result.Result.Switches.GetSuppliedSwitches(defaultEnvSwt).SingleOrDefault();
                    proj.DefaultEnvironmentName = swt.Arguments[0].Value;
                }

                if (result.Result.Switches.WasSwitchSupplied(encSwt))
                {
                    // Override the encoding of the output files if its supplied in the command line.
                    Switch swt = result.Result.Switches.GetSuppliedSwitches(encSwt).SingleOrDefault();
                    // Resolves the supplied name, such as utf-8, through Encoding.GetEncoding. An
                    // unknown name throws here and is caught in Main.
                    proj.Encoding = System.Text.Encoding.GetEncoding(swt.Arguments[0].Value);
                }

                if (result.Result.Switches.WasSwitchSupplied(placeHoldersSwt))
                {
                    // Obtain the suplied command line placeholders and add them to the collection.
                    SwitchCollection swtColl = result.Result.Switches.GetSuppliedSwitches(placeHoldersSwt);

                    foreach (Switch placeholder in swtColl)
                    {
                        // Each occurrence of the placeholder switch adds one entry: Arguments[0]
                        // is the name and Arguments[1] is the value.
                        proj.Placeholders.Add(placeholder.Arguments[0].Value, placeholder.Arguments[1].Value);
                    }
                }

                if (result.Result.Switches.WasSwitchSupplied(envSwt))
                {
                    SwitchCollection swtColl = result.Result.Switches.GetSuppliedSwitches(envSwt);

                    foreach (Switch env in swtColl)
                    {
                        // A second argument means OutputFilePath was supplied; otherwise null is
                        // passed in its place.
                        if (env.Arguments.Count > 1)
                        {
                            proj.Process(env.Arguments[0].Value, env.Arguments[1].Value, enableWritingToOutputPath);
                        }
                        else
                        {
                            proj.Process(env.Arguments[0].Value, null, enableWritingToOutputPath);
                        }
                    }
                }
                else
                {
                    // Without any environment switch the overload taking only the flag runs. It
                    // still receives the mask-based writing flag.
                    proj.Process(enableWritingToOutputPath);
                }
            }

            // Printed once after all project files, and reached only if none of them threw.
            Console.WriteLine("Merge process completed with success!");
        }
    }
}
