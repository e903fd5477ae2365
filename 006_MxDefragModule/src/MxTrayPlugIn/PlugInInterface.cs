/*
 * Supplies the tray host with a new DefragPlugIn on each AttachPlugin call.
 */
namespace MxTrayPlugIn
{
  public class PlugInInterface
  {
    public IPlugIn AttachPlugin()
    {
      return new MxDefragModule.DefragPlugIn();
    }
  }
}
