/*
 * Builds and starts the scene, then runs each line of the script file named by the first argument,
 * or of standard input, and sends quit at the end if no line did.
 */
using System;
using System.IO;
using UnityEngine;

public static class Program {
    public static int Main(string[] args) {
        Scene.Build();
        EngineHost.StartScene();
        Runner runner = new Runner(Console.Out);
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        runner.RunLines(ReadLines(input));
        if (!runner.Quit) {
            runner.Execute("quit");
        }
        return 0;
    }

    private static System.Collections.Generic.IEnumerable<string> ReadLines(TextReader input) {
        string line;
        while ((line = input.ReadLine()) != null) {
            yield return line;
        }
    }
}
