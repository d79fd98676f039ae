/*
 * Shape of a board entry: its name, its flow id and whether it is open.
 */
namespace TELVAREN.Web.Flow.ViewModels
{
    interface IBoardResp
    {
		string Name { get; set; }
		string FlowId { get; set; }
		bool IsOpened { get; set; }
	}
}
