/*
 * Declares an async contract to fetch monitor content info and push updated monitor content.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Neutron.OperatorHmi.Models;

namespace Neutron.OperatorHmi;

public interface IOperatorHmiMonitorsService
{
    Task<IEnumerable<MonitorContentInfo>> GetMonitors();
    Task UpdateMonitors(MonitorContent[] viewDeployOptions);
}
