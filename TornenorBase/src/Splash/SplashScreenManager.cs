/*
 * Each call creates a new splash screen and returns only after its window is shown on its own
 * thread.
 */
namespace Tornenor.Base.Splash
{
    /// <summary>
    /// 创建启动画面
    /// </summary>
    public static class SplashScreenManager
    {
        /// <summary>
        /// 在独立的界面线程上显示启动画面，主线程加载时画面仍能刷新
        /// </summary>
        public static ISplashScreen CreateSplashScreen()
        {
            return new SplashScreenThread();
        }
    }
}
