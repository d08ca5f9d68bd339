using System;
using Sollarex;

namespace Sollarex;

public class SollarexFunctionMapping
{
    public string FunctionName { get; set; }
    public Type DelegateType { get; set; }
    public Action<Delegate> AssignDelegate { get; set; }

    public SollarexFunctionMapping(string name, Type type, Action<Delegate> assignAction)
    {
        FunctionName = name;
        DelegateType = type;
        AssignDelegate = assignAction;
    }
}
