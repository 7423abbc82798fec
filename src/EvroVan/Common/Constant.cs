/*
 * Holds the global environment setting and a ServiceFacade resolved from BeanContainer. Init must
 * run before Facade is read, or Facade stays null.
 */
using Elvinex;
using Elvinex.BeanContainer;
using EvroVan.Service;
using UnityEngine;


namespace EvroVan.Common
{
    public static class Constant
    {
        public static EnvironmentEnum ENVIRONMENT = EnvironmentEnum.Prod;
        public static ServiceFacade Facade { get; private set; }

        public static void Init(bool isDebug)
        {
            Debug.Log("Start Constant Init! ");

            // 初始化bean
            BeanContainer.Init();
            Facade = BeanContainer.Resolve<ServiceFacade>();
        }
    }
}
