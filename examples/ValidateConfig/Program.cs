using System;
using System.Text.Json;
using ConfigParserAndValidator;

namespace ValidateConfig
{
    /// <summary>
    /// Parses the config file named by the argument, prints the data it read and whether the
    /// config is valid. The exit code is 0 only for a config that parses and is valid.
    /// </summary>
    class Program
    {
        static int Main(String[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: ValidateConfig <config file>");
                return 2;
            }

            ConfigParser parser = new ConfigParser(args[0]);
            if (!parser.ParseAndCollectData())
            {
                Console.WriteLine("The config file could not be parsed.");
                return 1;
            }
            Console.WriteLine(JsonSerializer.Serialize(parser.configData, new JsonSerializerOptions { IncludeFields = true, WriteIndented = true }));

            Boolean isValid = new ConfigValidator(parser).validateConfData();
            Console.WriteLine(isValid ? "The config is valid." : "The config is not valid.");
            return isValid ? 0 : 1;
        }
    }
}
