namespace acad_bimtools
{
    // The class that the localized command assemblies hold.
    public class MainCommands
    {
    }
}
