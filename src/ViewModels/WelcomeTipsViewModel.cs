namespace AlriRex.ViewModels
{
    internal class WelcomeTipsViewModel
    {
    }
}
