using System;

namespace Tornenor.Base.Splash
{
    /// <summary>
    /// 启动画面：程序加载期间显示，Dispose 时关闭
    /// </summary>
    public interface ISplashScreen : IDisposable
    {
        /// <summary>
        /// 显示在启动画面上的当前加载步骤
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// 在启动画面中显示 contentType 的一个新实例（须有无参构造函数的界面元素）
        /// </summary>
        void SetContentObject(Type contentType);
    }
}
