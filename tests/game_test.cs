using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene, clock and world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the example's own scene, with the save file in a folder of its own.
/// </summary>
public abstract class game_test
{
    public game_scene scene;

    protected game_test() {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game_test").FullName;
        scene = new game_scene();
    }

    // Runs a frame for each line and gives the status after the last.
    public string run(params string[] lines) {
        string status = "";
        foreach (string line in lines) {
            status = scene.run(line);
        }
        return status;
    }

    public string repeat(string line, int frames) {
        return run(Enumerable.Repeat(line, frames).ToArray());
    }

    public void new_game() {
        run("load_title_save_menu", "start_game");
    }

    // What the game logs while the lines run.
    public string logged(params string[] lines) {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try {
            run(lines);
        }
        finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
