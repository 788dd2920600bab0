namespace Torridex.Client {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 服务容器，提供XNA风格的服务定位器组件
    /// </summary>
    public class ServiceContainer : IServiceProvider {
        /// <summary>
        /// 服务容器
        /// </summary>
        private Dictionary<Type, object> _services;

        /// <summary>
        /// 添加服务对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        public void AddService<T>(T service) {
        }

        /// <summary>
        /// 移除服务对象
        /// </summary>
        /// <param name="serviceType"></param>
        public void RemoveService(Type serviceType) {
        }

        /// <summary>
        /// 获取服务对象
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public object GetService(Type serviceType) {
            // IServiceProvider callers treat a null result as "no such service", so every lookup
            // here reads as not registered.
            return null;
        }
    }
}
