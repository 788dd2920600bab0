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
        private Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>
        /// 添加服务对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        public void AddService<T>(T service) {
            _services[typeof(T)] = service;
        }

        /// <summary>
        /// 移除服务对象
        /// </summary>
        /// <param name="serviceType"></param>
        public void RemoveService(Type serviceType) {
            _services.Remove(serviceType);
        }

        /// <summary>
        /// 获取服务对象
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public object GetService(Type serviceType) {
            // IServiceProvider callers treat a null result as "no such service".
            object service;
            _services.TryGetValue(serviceType, out service);
            return service;
        }
    }
}
