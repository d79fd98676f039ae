using System.Windows;
using System.Windows.Controls;
namespace TELVAREN.WPF.Controls.Player {
	public partial class HttpsVideo { }
}
