namespace ZENMETRA.Common.Types.Patterns
{
    /// <summary>
    /// Singleton Pattern
    /// 
    /// Usage:
    /// 
    /// MYClass class : NSingleton<MyClass>
    /// {
    /// public MyClass():base() {...}
    /// }
    /// 
    /// MyClass.Instance().method()....
    /// </summary>
    /// <typeparam name="instanceType"></typeparam>
    public abstract class NSingleton<instanceType> where instanceType : new()
    {
        #region Fields

        /// <summary>
        /// The new() constraint needs a public parameterless constructor, so other instances can
        /// still be made with new.
        /// </summary>
        private static readonly instanceType fInstance;

        #endregion

        #region Constructors

        /// <summary>
        /// NSingleton instance
        /// </summary>
        static NSingleton()
        {
            // The static constructor runs once per closed generic type and the runtime serializes
            // it, so every thread gets the same instance.
            fInstance = new instanceType();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Singleton instance
        /// </summary>
        /// <returns></returns>
        public static instanceType Instance()
        {
            // If the constructor of instanceType throws, every later access raises
            // TypeInitializationException.
            return fInstance;
        }

        /// <summary>
        /// NSingleton
        /// </summary>
        protected NSingleton()
        {
        }

        #endregion
    }
}
