/*
 * Starts the tray application context on an STA thread and runs its message loop until it ends.
 */
using System;
using System.Windows.Forms;

namespace TasktrayMiddlewareCartaoCidadao
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new AssinadorApplicationContext());
        }
    }
}
