/*
 * Contract for a splash screen that shows a loading message until completion.
 */
using System.Windows;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad
{
   public interface ISplashScreen
   {
      void StartLoading(string message);
      void LoadComplete();
   }
}
