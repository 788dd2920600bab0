namespace Torridex.Service.Data {
    /// <summary>
    /// 展厅分组：客户端展厅树的一组（AppData.ChamberList 的元素）。
    /// </summary>
    public class ChamberGroup {
    }
}
