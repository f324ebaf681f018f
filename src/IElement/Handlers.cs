using System.Windows.Forms;

namespace GarnoTia.IElement
{
    /// <summary>寻边测量组件</summary>
    public interface IAutoDelect
    {
    }

    /// <summary>通知主界面设置鼠标形状</summary>
    public delegate void SetCursorHandler(object sender, Cursor cursor);

    /// <summary>图像预处理：返回处理后的数据，n 为图像分片序号</summary>
    public delegate byte[,] ImagePreparatoryProcessingHandler(object sender, byte[,] datas, int n);

    /// <summary>测量区域被鼠标修改后通知主界面</summary>
    public delegate void ArceProjectChangedHandler(object arceGroud);
}
