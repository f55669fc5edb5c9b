/*
 * When manual GC is enabled, runs a full, non-blocking garbage collection on a fixed period until
 * the host signals stop, logging any collection error and continuing. When disabled, it returns at
 * once after logging that it stopped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Neutron.Utils;

namespace Neutron.Common.Services
{
	public class GcService : BackgroundService
	{
		private readonly ILogger<GcService> _logger;
		private readonly GarbageCollectionOptions _options;
		
		/// <summary>
		/// Both parameters are optional, so the service still builds with default options and no
		/// logging.
		/// </summary>
		public GcService(IOptions<GarbageCollectionOptions> gcOptions = null, ILogger<GcService> logger = null)
		{
			_logger = logger ?? new NullLogger<GcService>();
			_options = gcOptions?.Value ?? new GarbageCollectionOptions();
		}

		protected override async Task ExecuteAsync(CancellationToken stoppingToken)
		{
			PeriodicTimer timer = null;
            
			if (_options.ManualGcEnabled)
			{
				// GcPeriodInMins must be positive, because PeriodicTimer rejects a zero period.
				timer = new PeriodicTimer(TimeSpan.FromMinutes(_options.GcPeriodInMins));
            
				while (await timer!.WaitForNextTickAsync(stoppingToken))
				{
					try
					{
						// MaxGeneration covers every generation, and blocking false allows a
						// background collection where concurrent GC is available.
						GC.Collect(GC.MaxGeneration, GCCollectionMode.Default, blocking: false);
					}
					catch (Exception e)
					{
						_logger.LogError(e, "Error running GC: " + e.Message);
					}
				}
			}
			
			_logger.LogInformation("GC Service stopped");
		}
	}
	
}
