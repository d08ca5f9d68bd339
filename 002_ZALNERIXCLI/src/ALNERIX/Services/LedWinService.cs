/*
 * Manages one LedWin library instance through the Sollarex wrapper, like the LedHost service but
 * without a shared state value. CreateInstance resolves the DLL path, frees any earlier instance
 * and builds a new wrapper from that path. FreeInstance uninitialises the window before disposing
 * the wrapper.
 */
using ALNERIX.Interfaces;
using Sollarex;

namespace ALNERIX.Services;
public class LedWinService : ILedWinService, IDisposable
{
    private LedWinCS _ledWin;
    private string _ledWinPath = "";
    private IPathsService _pathsService;

    public string LedWinPath
    {
        get => _ledWinPath;
    }

    
    public LedWinService(IPathsService pathsService)
    {
        _pathsService = pathsService;
    }
    
    /// <summary>
    /// The path is resolved before the old instance is freed. A given directory gets a separator
    /// and LedWin.dll appended.
    /// </summary>
    public void CreateInstance(string? ledWinDllPath = null)
    {
        if (ledWinDllPath == null)
        {
            _ledWinPath = _pathsService.FindPathFromZALNERIXFile("LedWin.dll", true);
        }
        else
        {
            if (!(ledWinDllPath.EndsWith(System.IO.Path.DirectorySeparatorChar) || ledWinDllPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar)))
            {
                ledWinDllPath = ledWinDllPath + System.IO.Path.DirectorySeparatorChar;
            }
            _ledWinPath = ledWinDllPath + "LedWin.dll";
            Theme.WriteMarkLine($"Loading LedWin from: {_ledWinPath}");            
        }
        
        if (_ledWin != null)
        {
            FreeInstance();
        }
        _ledWin = new LedWinCS(_ledWinPath);
    }
    public nint GetHandle()
    {
        return _ledWin.GetLedWinDLLHandle();
    }
    /// <summary>
    /// UninitWindow runs before Dispose, and the null-conditional calls let this run with no
    /// instance.
    /// </summary>
    public void FreeInstance()
    {
        _ledWin?.UninitWindow();
        _ledWin?.Dispose();
        _ledWin = null;
    }
    /// <summary>
    /// Returns placeholder text instead of a version when no instance exists.
    /// </summary>
    public string GetVersion()
    {
        if (_ledWin == null)
        {
            return "LedWin not loaded";
        }
        return _ledWin.GetBuildVersion().ToString();
    }

    public void Dispose()
    {
        if (_ledWin != null)
        {
            FreeInstance();
        }
    }
    /// <summary>
    /// Returns 1 if nothing is loaded. Otherwise it prints each delegate flag, false ones in the
    /// error style, and returns 0.
    /// </summary>
    public int StatusReport()
    {
        if (_ledWin == null)
        {
          return 1;  
        }

        var report = _ledWin.GetDelegateStatus();
        Theme.WriteHead($"LedWin.Dll ");
        Theme.Write($"{_ledWin.GetBuildVersion().ToString()} ");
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
}
