using System.Windows;

namespace Wrestling_Scoreboard
{
    public partial class App : Application
    {
    }
}
