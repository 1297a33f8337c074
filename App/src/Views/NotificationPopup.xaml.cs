/*
 * Shows a short notification centred at the top of its owner window. On a 100 ms timer it fades
 * in, stays, then fades out and closes. It follows the owner by listening for
 * ParentPosChangeMessage through the MVVM Light messenger, and ShowPopup starts each showing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using CalleTec.ViewModels.Windows;
using CalleTec.Model;
using CalleTec.ViewModels.Utils;
using System.Windows.Media.Effects;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for NotificationPopup.xaml
    /// </summary>
    public partial class NotificationPopup : Window
    {
        readonly System.Windows.Threading.DispatcherTimer _timer;
        private int _tickCounter;
        /// <summary>
        /// The total lifetime in ticks; the fade-out runs from tick 33, seven before this limit,
        /// through tick 40.
        /// </summary>
        private int _maxTicks = 40;

        public NotificationPopup(Window OwnerWindow)
        {
            InitializeComponent();
            Owner = OwnerWindow;
            _timer = new System.Windows.Threading.DispatcherTimer();

            _timer.Tick += _timer_Tick;
            // Ticks are 100 ms, so the 40 ticks of _maxTicks are about 4 seconds on
            // screen.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ParentPosChangeMessage>(this, f => ParentPosChanged(f));

        }

        #region Private methods

        private object ParentPosChanged(ParentPosChangeMessage obj)
        {
            MoveNotificationWindow();
            return null;
        }

        /// <summary>
        /// Aligns the tops and centres the popup horizontally: an owner at Left 100 with Width 800
        /// and a 400-wide popup gives Left = 100 + 400 - 200 = 300.
        /// </summary>
        private void MoveNotificationWindow()
        {
            Top = Owner.Top;
            Left = Owner.Left + Owner.Width / 2.0 -
                                 this.Width / 2.0;
        }
        #endregion

        #region Public methods
        public void ShowPopup()
        {
            MoveNotificationWindow();
            // Starting at 0.3, seven steps of 0.1 reach full opacity at tick 7; ticks 33 to 40
            // then take off 0.8, leaving about 0.2 before the popup closes.
            rootBorder.Opacity = 0.3;
            _tickCounter = 0;
            _timer.Start();
            Show();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            _tickCounter += 1;
            double opacityStep = 0;
            if (_tickCounter <= 7)
                opacityStep = 0.1;
            else if (_tickCounter >= _maxTicks - 7)
                opacityStep = -0.1;
            rootBorder.Opacity += opacityStep;
            if (_tickCounter >= _maxTicks)
            {
                Close();
                _timer.Stop();
            }
        }

        private void CheckboxScanAnotherCard_Click(object sender, RoutedEventArgs e)
        {
            ConfigSettings.ShowScanAnotherCard = false;
            // Jumps to the fade-out: the next tick is 34, so the popup closes seven ticks, about
            // 0.7 seconds, later.
            _tickCounter = _maxTicks - 7;
        }
       

        #endregion
    }
}
