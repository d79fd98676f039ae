using System.Windows;

namespace TELVAREN.LMS
{
  public partial class App : Application
  {
  }
}
