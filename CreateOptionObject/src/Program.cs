/*
 * Command-line tool that stores args[0] as HomeUrl in a new OptionConfig and binary-serializes it
 * through FileHandle to the path in args[1]; with fewer than two arguments it does nothing.
 */
using System;
using System.IO;

namespace CreateOptionObject
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                if (args != null && args.Length > 1)
                {
                    Console.Write("开始创建对象");
                    // A bare name such as opt.bin gives an empty directory, so nothing is created
                    // and the file goes to the working folder.
                    string dirName = Path.GetDirectoryName(args[1]);
                    if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }
                    VelmeZa.OpenClass.OptionConfig opConfig = new VelmeZa.OpenClass.OptionConfig();
                    opConfig.HomeUrl = args[0];
                    FileHandle fh = new FileHandle();
                    fh.ObjectSerialize(opConfig, args[1]);
                    Console.Write("对象创建成功");
                }
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                // Waits for Enter so the error text stays visible.
                Console.ReadLine();
            }
        }
    }
}
