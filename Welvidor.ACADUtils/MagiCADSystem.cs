namespace Welvidor.ACADUtils
{
    /// <summary>
    /// A system of the open MagiCAD project, as MagiComUtils.GetSystems reads it.
    /// </summary>
    public class MagiCADSystem
    {
        public MagiCADSystem(string id, string name, MagiDefines.EWA_SystemType type, string userCode)
        {
            ID = id;
            // Shown in the settings' system list and stored with the settings.
            Title = userCode + " " + name;
        }

        public string ID { get; private set; }

        public string Title { get; private set; }
    }
}
