using System.Collections.Generic;

namespace PerfMonAgent.Command
{
    /// <summary>
    /// A command the dispatcher runs. The keys of args are the CommandOption values as int.
    /// </summary>
    interface ICommand
    {
        int Invoke(Dictionary<int, object> args);
    }
}
