/*
 * Builds a generic host that can run as a Windows service named RennoLin and hosts Worker as its
 * background service.
 */
using SOLDANO;

namespace RennoLin;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = Host.CreateApplicationBuilder(args);
        builder.Services.AddWindowsService(options =>
        {
            options.ServiceName = "RennoLin";
        });

        builder.Services.AddHostedService<Worker>();

        var host = builder.Build();
        host.Run();
    }
}
