// The example host: runs each job of the game scripts on a small level built in code and prints
// what happens. `dotnet run --project example` runs every job; a job's name runs that job alone.
using System;
using System.Collections.Generic;
using System.Linq;

static class Program
{
    static void Main(string[] args)
    {
        var jobs = new Dictionary<string, Action>
        {
            ["links"] = LinksJob.Run,
            ["doors"] = DoorsJob.Run,
            ["arenas"] = ArenasJob.Run,
            ["teleporters"] = TeleportersJob.Run,
            ["dialogs"] = DialogsJob.Run,
            ["shop"] = ShopJob.Run,
            ["platforms"] = PlatformsJob.Run,
        };
        foreach (var job in jobs.Where(j => args.Length == 0 || args.Contains(j.Key)))
        {
            Console.WriteLine("== " + job.Key + " ==");
            job.Value();
            Level.Clear();
        }
    }
}
