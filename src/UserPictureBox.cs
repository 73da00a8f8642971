/*
 * Shows a bitmap that the user can zoom with the mouse wheel and pan by dragging with the left
 * button. The control paints the bitmap itself with a texture brush drawn under a transform
 * matrix. Assigning Image disposes the previous bitmap and brush; SetBackImage then builds a new
 * brush and rebuilds the matrix from the current zoom and offset. The wheel and drag handlers
 * change the shared _zoom, _imgX and _imgY fields, rebuild _zoomMatrix and repaint, and
 * _ctrl_Paint applies that matrix.
 */
using System.Diagnostics;

namespace AlviVan
{
    /// <summary>
    /// 自定义图像显示控件（PictureBox）
    /// 功能：图像显示、缩放、平移、线程安全操作
    /// 支持：鼠标滚轮缩放、鼠标拖拽平移
    /// </summary>
    public class UserPictureBox : PictureBox, IDisposable
    {
        #region 私有字段（线程安全控制）
        /// <summary>
        /// 当前图像
        /// </summary>
        private System.Drawing.Bitmap _currentImage = null;
        /// <summary>
        /// Only the Image setter takes this lock, so it orders assignments against each other but
        /// not against painting or the mouse handlers.
        /// </summary>
        private readonly object _syncLock = new object();
        #endregion

        /// <summary>
        /// The parent's client size is copied as this control's size here. SetBackImage reads
        /// parent.ClientSize again on every call to choose its zoom centre.
        /// </summary>
        public UserPictureBox(Control parent)
        {
            Size size = parent.ClientSize;
            _zoomMatrix = new System.Drawing.Drawing2D.Matrix();
            _rect = new Rectangle(0, 0, size.Width, size.Height);
            Location = Point.Empty;
            Size = size;
            SizeMode = PictureBoxSizeMode.Zoom;
            this.parent = parent;
            RegisterEvent();
        }

        private Control parent { get; set; }

        /// <summary>
        /// 图像属性（线程安全）
        /// </summary>
        public Bitmap Image
        {
            get => _currentImage;
            set
            {
                // The control takes ownership of each assigned bitmap: the next assignment,
                // including null, disposes it together with its brush. After null there is no
                // brush, so _ctrl_Paint draws nothing.
                lock (_syncLock)
                {
                    try
                    {
                        // 释放旧图像资源
                        DisposeCurrentImage();

                        if (value != null)
                        {
                            // 设置新图像并更新显示
                            _currentImage = value;
                            SetBackImage(value);
                        }

                        // 强制重绘
                        Refresh();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine( $"【{DateTime.Now:HH:mm:ss.fff}】图像设置失败: {ex.Message}");
                        // On failure the image and brush are both released, so the control is left
                        // empty.
                        DisposeCurrentImage();
                    }
                }
            }
        }

        /// <summary>
        /// 释放当前图像资源（线程安全）
        /// </summary>
        private void DisposeCurrentImage()
        {
            // The brush is released before the bitmap it was built from. Any exception is
            // swallowed, leaving whichever field was not yet cleared.
            try
            {
                if (_tBrush != null)
                {
                    _tBrush.Dispose();
                    _tBrush = null;
                }
                if (_currentImage != null)
                {
                    _currentImage.Dispose();
                    _currentImage = null;
                }
            }
            catch { }
        }

        #region 私有字段
        private TextureBrush _tBrush;
        #endregion

        #region 私有字段
        /// <summary>
        /// False while SetBackImage replaces the brush. _ctrl_Paint and every mouse handler except
        /// MouseEnter do nothing while it is false.
        /// </summary>
        private bool _mEnable = true;
        private Rectangle _rect = new Rectangle();
        private int _imgWidth = 1;
        private int _imgHeight = 1;
        private float _mouseDownX = 0f;
        private float _mouseDownY = 0f;
        /// <summary>
        /// Image point p appears on screen at (p + _imgX) * _zoom. _zoom is screen pixels per image
        /// pixel, and the offsets are in image pixels.
        /// </summary>
        private float _zoom = 1f;
        private float _imgX = 0f;
        private float _imgY = 0f;
        private float _imgStartX = 0f;
        private float _imgStartY = 0f;
        private System.Drawing.Drawing2D.Matrix _zoomMatrix = new System.Drawing.Drawing2D.Matrix();
        /// <summary>
        /// Each wheel event moves zoom by a fixed 0.05, so going from 1 to 2 takes 20 steps.
        /// </summary>
        private const float _minZoom = 0.05f;
        private const float _maxZoom = 50f;
        private const float _mouseZoomDV = 0.05f;
        /// <summary>
        /// 触发平移的鼠标按键（默认左键）
        /// </summary>
        private MouseButtons _translateBtn = MouseButtons.Left;
        #endregion

        #region 公开属性
        /// <summary>
        /// 是否处于平移状态
        /// </summary>
        public bool InTranslate
        {
            get
            {
                return _inTranslate;
            }
            protected set
            {
                // Start and stop notifications fire only on a real change, so repeated mouse-up
                // events raise StopTranslate once.
                if (value == _inTranslate) return;
                _inTranslate = value;
                if (value)
                {
                    OnStartTranslate();
                }
                else
                {
                    OnStopTranslate();
                }
            }
        }
        private bool _inTranslate = false;
        #endregion

        #region 事件
        /// <summary>
        /// 开始平移事件
        /// </summary>
        public event EventHandler StartTranslate;

        /// <summary>
        /// 结束平移事件
        /// </summary>
        public event EventHandler StopTranslate;
        #endregion


        #region 初始化方法
        /// <summary>
        /// 注册控件事件（鼠标事件用于缩放和平移）
        /// </summary>
        public void RegisterEvent()
        {
            this.MouseDown += _ctrl_MouseDown;
            this.MouseMove += _ctrl_MouseMove;
            this.MouseUp += _ctrl_MouseUp;
            this.MouseEnter += _ctrl_MouseEnter;
            this.MouseWheel += _ctrl_MouseWheel;
            this.Paint += _ctrl_Paint;
            this.MouseDoubleClick += _ctrl_MouseDoubleClick;
        }
        #endregion

        #region 资源释放
        /// <summary>
        /// 释放TextureBrush资源
        /// </summary>
        protected virtual void tBrushDispose()
        {
            if (this._tBrush != null)
            {
                this._tBrush.Dispose();
                this._tBrush = null;
            }
        }

        /// <summary>
        /// 释放控件资源，包括画刷和矩阵
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Control.Dispose and a parent that disposes its controls both reach this override.
            if (disposing)
            {
                // 释放TextureBrush
                tBrushDispose();

                // 释放矩阵资源
                if (_zoomMatrix != null)
                {
                    _zoomMatrix.Dispose();
                    _zoomMatrix = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 图像操作方法

        /// <summary>
        /// 设置背景图像（自动适配控件尺寸）
        /// </summary>
        /// <param name="img">目标图像</param>
        public void SetBackImage(Bitmap img)
        {
            try
            {
                // Painting and mouse input stay off while no usable brush exists. The catch turns
                // them back on if anything here throws.
                this._mEnable = false;
                tBrushDispose();

                // 设置图像尺寸
                if (img != null)
                {
                    _imgWidth = img.Width;
                    _imgHeight = img.Height;

                    // Clamp mode paints the bitmap once instead of tiling it, and _ctrl_Paint
                    // fills exactly _imgWidth x _imgHeight from 0,0.
                    _tBrush = new TextureBrush(img, System.Drawing.Drawing2D.WrapMode.Clamp);
                }
                else
                {
                    _imgWidth = 1;
                    _imgHeight = 1;
                }


                NormalMatrix();
                _mEnable = true;
                // NormalMatrix left an identity matrix, and this call rebuilds it from the kept
                // _zoom and offsets. The requested zoom equals _zoom, so x / zoom - x / _zoom is
                // zero and _imgX/_imgY stay unchanged: the new image keeps the previous zoom and
                // pan.
                ZoomImage(parent.ClientSize.Height / 2, parent.ClientSize.Width / 2, _zoom);
            }
            catch
            {
                _mEnable = true;
            }
        }
        #endregion

        #region 缩放与平移逻辑
        /// <summary>
        /// 缩放图像
        /// </summary>
        /// <param name="x">缩放中心X</param>
        /// <param name="y">缩放中心Y</param>
        /// <param name="zoom">目标缩放比例</param>
        protected void ZoomImage(int x, int y, float zoom)
        {
            // 限制缩放范围
            if (zoom >= _maxZoom) zoom = _maxZoom;
            else if (zoom < _minZoom) zoom = _minZoom;

            // 计算位置偏移
            float imgPosInControlWidthBeforeZoom = x / _zoom;
            // This keeps the image point under (x, y) fixed on screen. With _zoom 1, _imgX 0, x
            // 100 and zoom 2, _imgX becomes 100/2 - 100 + 0 = -50. Then (100 - 50) * 2 = 100, so
            // image x 100 stays at screen x 100.
            float imgPosInControlHeightBeforeZoom = y / _zoom;

            _zoom = zoom; // 更新当前缩放比例

            // 计算缩放后位置偏移
            _imgX = (x / zoom - imgPosInControlWidthBeforeZoom) + _imgX;
            _imgY = (y / zoom - imgPosInControlHeightBeforeZoom) + _imgY;

            // 重置矩阵并应用变换
            _zoomMatrix.Reset();
            // Translate uses the default prepend order, so the offset is applied in image units
            // before scaling. This gives the (p + _imgX) * _zoom mapping.
            _zoomMatrix.Scale(zoom, zoom);
            _zoomMatrix.Translate(_imgX, _imgY);
            Refresh(); // 刷新显示
        }

        /// <summary>
        /// 重置变换矩阵（默认矩阵）
        /// </summary>
        protected virtual void NormalMatrix()
        {
            // SetBackImage follows this with ZoomImage, which writes the current zoom and offset
            // back into the new matrix.
            _zoomMatrix?.Dispose();
            _zoomMatrix = new System.Drawing.Drawing2D.Matrix();
        }
        #endregion

        #region 事件响应方法
        /// <summary>
        /// 绘制图像
        /// </summary>
        private void _ctrl_Paint(object sender, PaintEventArgs e)
        {
            if (_mEnable)
            {
                Graphics g = e.Graphics;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic; // 高质量双三次插值


                if (_tBrush != null)
                {
                    g.Transform = _zoomMatrix;
                    g.FillRectangle(_tBrush, 0, 0, _imgWidth, _imgHeight);
                }
            }
        }

        /// <summary>
        /// 鼠标滚轮缩放
        /// </summary>
        private void _ctrl_MouseWheel(object sender, MouseEventArgs e)
        {
            // Negative Delta zooms out and any other value zooms in, one 0.05 step per event
            // whatever Delta's size, centred on the cursor.
            if (_mEnable)
            {
                // 滚轮向下缩小，向上放大
                if (e.Delta < 0) ZoomImage(e.X, e.Y, _zoom - _mouseZoomDV);
                else ZoomImage(e.X, e.Y, _zoom + _mouseZoomDV);
            }
        }

        /// <summary>
        /// 鼠标进入时获取焦点（确保事件触发）
        /// </summary>
        private void _ctrl_MouseEnter(object sender, EventArgs e)
        {
            // Wheel events reach only the focused control, so taking focus here lets
            // _ctrl_MouseWheel run without a click first.
            this.Focus();
        }

        /// <summary>
        /// 鼠标松开时终止平移
        /// </summary>
        private void _ctrl_MouseUp(object sender, MouseEventArgs e)
        {
            if (_mEnable)
            {
                // Releasing any other button leaves the drag running.
                if (e.Button == _translateBtn)
                {
                    InTranslate = false; // 结束平移
                }
            }
        }

        /// <summary>
        /// 鼠标移动时更新平移（按需触发）
        /// </summary>
        private void _ctrl_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mEnable)
            {
                // The drag is measured from the press point and divided by _zoom to convert it to
                // image pixels. At zoom 2, a 40-pixel drag moves _imgX by 20, which the matrix
                // scales back to 40, so the image follows the cursor.
                if (_inTranslate)
                {
                    // 计算鼠标移动偏移
                    float dx = e.X - _mouseDownX;
                    float dy = e.Y - _mouseDownY;

                    // 更新图像平移坐标
                    _imgX = _imgStartX + dx / _zoom;
                    _imgY = _imgStartY + dy / _zoom;

                    // 应用变换并刷新
                    _zoomMatrix.Reset();
                    _zoomMatrix.Scale(_zoom, _zoom);
                    _zoomMatrix.Translate(_imgX, _imgY);
                    Refresh();
                }
            }
        }

        /// <summary>
        /// 双击重新加载图像
        /// </summary>
        private void _ctrl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_mEnable && _currentImage != null)
            {
                // The clone is needed because DisposeCurrentImage disposes the original. Assigning
                // the clone rebuilds the brush and redraws with the current zoom and pan.
                var tmp_img = _currentImage.Clone() as Bitmap;
                DisposeCurrentImage();
                Image = tmp_img;
            }
        }

        /// <summary>
        /// 鼠标按下时判断是否触发平移
        /// </summary>
        private void _ctrl_MouseDown(object sender, MouseEventArgs e)
        {
            if (_mEnable)
            {
                if (e.Button == _translateBtn)
                {
                    // 记录按下位置和当前位移
                    _mouseDownX = e.X;
                    _mouseDownY = e.Y;
                    // _ctrl_MouseMove adds the drag distance to this saved offset rather than
                    // accumulating per move.
                    _imgStartX = _imgX;
                    _imgStartY = _imgY;
                    InTranslate = true; // 开始平移
                }
            }
        }
        #endregion

        #region 扩展方法
        /// <summary>
        /// 开始平移时触发
        /// </summary>
        protected virtual void OnStartTranslate()
        {
            if (StartTranslate != null)
            {
                StartTranslate(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 结束平移时触发
        /// </summary>
        protected virtual void OnStopTranslate()
        {
            if (StopTranslate != null)
            {
                StopTranslate(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
