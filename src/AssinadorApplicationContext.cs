/*
 * Runs a tray-icon application that hosts an HTTP service on localhost port 81 while the process
 * lives. The constructor shows the icon with an Exit item, then starts the host; Exit closes the
 * host before hiding the icon and ending the message loop.
 */
using System;
using System.Drawing;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Windows.Forms;
using TasktrayMiddlewareCartaoCidadao.Properties;

namespace TasktrayMiddlewareCartaoCidadao
{
    
    public class AssinadorApplicationContext : ApplicationContext
    {
        private NotifyIcon trayIcon;
        public WebServiceHost serviceHost = null;

        public AssinadorApplicationContext()
        {
            
            trayIcon = new NotifyIcon()
            {
                Icon = Resources.AppIcon,
                ContextMenu = new ContextMenu(new MenuItem[] { new MenuItem("Exit", Exit) }),
                Visible = true
            };

            StartService();
        }

        protected void StartService()
        {
            // Closing any earlier host lets StartService run again without two hosts claiming the
            // same address.
            if (serviceHost != null)
                serviceHost.Close();

            // Create a WebServiceHost for the AssinadorService type and provide the base address.
            serviceHost = new WebServiceHost(typeof(AssinadorService), new Uri("http://localhost:81"));

            try
            {
                WebHttpBinding binding = new WebHttpBinding();
                // Raises the accepted request size to 100,000,000 bytes so large uploaded files
                // fit.
                binding.MaxReceivedMessageSize = 100000000;
                var endpoint = serviceHost.AddServiceEndpoint(typeof(IAssinador), binding, "");

                endpoint.Behaviors.Add(new EnableCrossOriginResourceSharingBehavior());

                serviceHost.Open();
            }
            catch (Exception)
            {
                // Abort drops the partly opened host, and rethrowing makes the constructor fail.
                serviceHost.Abort();
                throw;
            }
        }

        protected void Exit(object sender, EventArgs e)
        {
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }
            trayIcon.Visible = false;
            Application.Exit();
        }
    }
    
}
