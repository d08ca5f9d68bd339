/*
 * Loads the LedHost library through the Sollarex wrapper, initialises it with a state value kept
 * in this service, and unloads it again. CreateInstance first frees any earlier instance, then
 * resolves the DLL path, loads the library and initialises it with that state passed by reference.
 * FreeInstance unloads with the same state before disposing the wrapper.
 */
using ALNERIX.Interfaces;
using Sollarex;

namespace ALNERIX.Services;
public class LedHostService : ILedHostService, IDisposable
{
    /// <summary>
    /// Holds the handle returned by the load call; it stays zero until a load succeeds.
    /// </summary>
    nint _vxlHandle = nint.Zero;
    private LedHostCS _ledHost;
    private vxl_state_t _vs;
    private IPathsService _pathsService;
    
    public vxl_state_t Vs
    {
        set => _vs = value;
    }

    private string _ledHostPath = "";

    public string LedHostPath
    {
        get => _ledHostPath;
    }

    public LedHostService(IPathsService pathsService)
    {
        _pathsService = pathsService;
    }

    /// <summary>
    /// A given directory gets a separator appended if it lacks one, so libs becomes
    /// libs/LedHost.dll where '/' is the separator. With no directory, the paths service locates
    /// the file.
    /// </summary>
    public void CreateInstance(vxl_state_t? vs, string? ledHostDllPath)
    {
        if (_ledHost != null)
        {
            FreeInstance();
        }
        
        if(null != vs)
        {
            Vs = (vxl_state_t)vs;
        }

        _ledHost = new LedHostCS();
        if (ledHostDllPath != null)
        {
            if (!(ledHostDllPath.EndsWith(System.IO.Path.DirectorySeparatorChar) || ledHostDllPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar)))
            {
                ledHostDllPath = ledHostDllPath + System.IO.Path.DirectorySeparatorChar;
            }
            _ledHostPath = ledHostDllPath + "LedHost.dll";
            Theme.WriteMarkLine($"Loading LedHost from: {_ledHostPath}");            
        }
        else
        {
            _ledHostPath = _pathsService.FindPathFromZALNERIXFile("LedHost.dll", true);    
            
        }

        try
        {
            // A load failure is printed and ends the method, so initialisation is not attempted.
            _vxlHandle = _ledHost.LoadLedHostCS(_ledHostPath);
        }
        catch (Exception e)
        {
            Theme.WriteError($"Error: {e.Message}");
            return;
        }

        try
        {
            _ledHost.InitaliseLedHostCS(ref _vs);
        }
        catch (Exception e)
        {
            Theme.WriteError($"Error: {e.Message}");
        }
    }

    /// <summary>
    /// Returns 1 when nothing is loaded and 0 after printing. True delegate entries use normal text
    /// and false ones use the error style.
    /// </summary>
    public int StatusReport()
    {
        if (_ledHost == null)
        {
            return 1;
        }

        var report = _ledHost.GetDelegateStatus();
        Theme.WriteHead("LedHost.Dll ");
        Theme.Write($"{_ledHost.GetVer()} ");
        Theme.WriteHead("Delegate Status Rport:\n");
        foreach (var (key, value) in report)
        {
            Theme.WriteSub($"{key}:");
            if (value)
            {
                Theme.Write($"{value}\n");
            }
            else
            {
                Theme.WriteError($"{value}\n");
            }

        }

        return 0;
    }


    public nint GetHandle()
    {
        return _vxlHandle;
    }

    public string GetVersion()
    {
        if (_ledHost == null)
        {
            return "LedHost not loaded";
        }
        return _ledHost.GetVer().ToString(); 
    }

    /// <summary>
    /// The null-conditional calls let this run when no instance exists.
    /// </summary>
    public void FreeInstance() 
    {
        _ledHost?.UnLoadLedHostCS(ref _vs);
        _ledHost?.Dispose();
        _ledHost = null;
    }

    public void Dispose()
    {
        if (_ledHost != null)
        {
            FreeInstance();
        }
    }
}
