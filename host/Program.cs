// Example host: does the service host's part and no more. It loads the service whose Option
// metadata matches the command-line option (-ss) from the service assembly through MEF, gives
// it the shutdown event, and on Ctrl+C or SIGTERM sets that event, then shuts the service down
// and disposes it. A Config directory without the service's settings file gets the shipped one.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;

var option = args.FirstOrDefault() ?? "-ss";
var settingsFile = Path.Combine(SkylinePathConstants.ConfigurationDirectory, "SystemsStateManager.json");
if (!File.Exists(settingsFile))
{
    Directory.CreateDirectory(SkylinePathConstants.ConfigurationDirectory);
    File.Copy(Path.Combine(AppContext.BaseDirectory, "Config", "SystemsStateManager.json"), settingsFile);
}

var shutdownEvent = new ManualResetEvent(false);
using var catalog = new DirectoryCatalog(AppContext.BaseDirectory, "NationalInstruments.Skyline.SystemsStateManager.dll");
using var container = new CompositionContainer(catalog);
container.ComposeExportedValue(shutdownEvent);
var service = container.GetExports<ManagedServiceBase, IDictionary<string, object>>()
    .FirstOrDefault(export => Equals(export.Metadata["Option"], option))?.Value;
if (service == null)
{
    Console.Error.WriteLine("No service answers to option {0}.", option);
    return 1;
}

using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; shutdownEvent.Set(); });
Console.CancelKeyPress += (sender, eventArgs) => { eventArgs.Cancel = true; shutdownEvent.Set(); };
shutdownEvent.WaitOne();
service.Dispose();
return 0;
