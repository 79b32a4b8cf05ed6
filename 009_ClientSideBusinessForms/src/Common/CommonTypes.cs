using System.Collections.Generic;
using System.Windows.Forms;

namespace ClientSideBusiness.Common
{
    /// <summary>
    /// Paging control of the gathering grids (分页控件).
    /// </summary>
    public class PaginationControl : UserControl
    {
    }

    /// <summary>
    /// The list type the gathering forms keep their rows in.
    /// </summary>
    public class CtmList<T> : List<T>
    {
    }

    /// <summary>
    /// Window that obtains the Pdd anti-content value.
    /// </summary>
    public class FrmPddAnti : Form
    {
    }
}

namespace ClientSideBusiness.Base
{
    /// <summary>
    /// Base of the business windows.
    /// </summary>
    public class FormBase : Form
    {
    }
}

namespace ClientSideBusiness.Forms.CommonForms
{
    /// <summary>
    /// Image window of the Taobao whole-shop gathering.
    /// </summary>
    public class FormImg : Form
    {
    }

    /// <summary>
    /// Mask shown over the image download when it times out (下载超时遮幅).
    /// </summary>
    public class FormOutTimeMask : Form
    {
    }
}
