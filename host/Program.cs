// The start: does Unity's part. Runs frames at a fixed step and reads commands from standard input:
// `show` prints the screen as text, `quit` (or the end of input) ends the run.
using System;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        var lines = new System.Collections.Concurrent.BlockingCollection<string>();
        var reader = new Thread(() => { string l; while ((l = Console.In.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true };
        reader.Start();
        int frames = 0;
        while (true)
        {
            frames++;
            if (!lines.TryTake(out var line, 20))
            {
                if (lines.IsCompleted) break;
                continue;
            }
            line = line.Trim();
            if (line == "quit") break;
            if (line == "show") Console.WriteLine("frame " + frames);
        }
        return 0;
    }
}
