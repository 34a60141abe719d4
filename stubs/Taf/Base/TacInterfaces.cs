// Stand-in for the pendant app framework's plug-in interfaces (DRAVEVIO.Robotics.Taf.Base).
namespace DRAVEVIO.Robotics.Taf.Base
{
    /// <summary>Installed and uninstalled by the host; Install gets the host's site (an ITafSite).</summary>
    public interface ITacSetup
    {
        bool Install(object tafSite, object initData);

        void Uninstall();
    }

    /// <summary>Told by the host when the view comes to the front or leaves it.</summary>
    public interface ITacActivation
    {
        void Activate();

        void Deactivate();
    }

    /// <summary>A dialog the host can open and close.</summary>
    public interface ITacDialog
    {
        void OpenDialog();

        void CloseDialog(out object result);
    }
}
