// The host's part of what Unity does at start: a GameObject with Control on it, then frames. Each line typed on
// stdin is a tap "x y" (screen pixels from the top left, optionally followed by text for a text field), a drag
// "x0 y0 x1 y1 frames" (one finger from the first point to the second over that many frames) or a number of frames
// to run; after each, what the screen shows is printed. Ends on EOF or when the game quits.
using System;
using System.Linq;
using UnityEngine;

internal static class Program
{
    private const int FramesPerStep = 30;

    private static void Main(string[] args)
    {
        new GameObject(DeviceInterface.CallbackObject).AddComponent<Control>();
        Run(FramesPerStep);
        string line;
        while (!Simulation.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string[] drag = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float x, y, x1, y1;
            int n;
            if (drag.Length == 5 && float.TryParse(drag[0], out x) && float.TryParse(drag[1], out y) && float.TryParse(drag[2], out x1)
                && float.TryParse(drag[3], out y1) && int.TryParse(drag[4], out n))
            {
                Simulation.Drag(x, y, x1, y1, n);
                Run(n + 2);
            }
            else if (parts.Length >= 2 && float.TryParse(parts[0], out x) && float.TryParse(parts[1], out y))
            {
                Simulation.Tap(x, y, parts.Length > 2 ? parts[2] : null);
                Run(FramesPerStep);
            }
            else
                Run(parts.Length == 1 && int.TryParse(parts[0], out n) ? n : FramesPerStep);
        }
        if (Simulation.QuitRequested) Console.WriteLine("(the game quit)");
    }

    private static void Run(int frames)
    {
        for (int i = 0; i < frames && !Simulation.QuitRequested; i++) Simulation.Frame();
        Console.WriteLine("--- frame {0}, {1:F1} s", Time.frameCount, Time.time);
        foreach (GuiRecord r in Simulation.Drawn.Where(r => r.Kind != "Group"))
            Console.WriteLine("{0,-9} {1,-22} {2}", r.Kind, r.Rect, r.Text);
    }
}
