/*
 * A single hidden bordered label pops up to show timestamped messages one at a time. NewMessage
 * makes it visible, fades it in when it is idle, queues the message and starts a timer. Each tick
 * shows and fades in the next queued message. A tick with an empty queue fades the border out,
 * hides it and stops the timer. isEmpty records whether the box is idle, and the visual changes
 * are run through the control's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace FlightPlanMonitor
{
    class LogTerminal : Border
    { 
        private DispatcherTimer timer;
        private Label txtmessage;
        private bool isEmpty = true;
        /// <summary>
        /// Holds the one shared instance, which only GetInsntance creates, since the constructor is
        /// private.
        /// </summary>
        protected static LogTerminal terminal =null;
        private List<String> messageList;
        Grid grid;

        private LogTerminal()
        {
            this.Background = null;
            Border b = new Border();
            b.BorderThickness = new Thickness(2);
            b.CornerRadius = new CornerRadius(3);
            b.BorderBrush = Brushes.Black;

            grid = new Grid();

            b.Child = grid;

            messageList = new List<string>();
            this.Child = b;
            txtmessage = new Label();
            timer = new DispatcherTimer();
            grid.Children.Add(txtmessage);
            timer.Tick += new EventHandler(timer_Tick);

            txtmessage.FontSize = 12;
            grid.Background = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
          
            txtmessage.Foreground = Brushes.Black;
            txtmessage.FontWeight = FontWeights.Bold;

            // This starting interval is replaced by NewMessage (100 ms when idle) and then by
            // timer_Tick (3 s).
            timer.Interval = new TimeSpan(0, 0, 2);
            this.Visibility = Visibility.Hidden;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Every tick resets the interval to 3 s, so after the quick first tick each queued
            // message stays up for about 3 s before the next one replaces it.
            timer.Interval = new TimeSpan(0, 0, 3);
           
            
            // On an empty queue after showing messages, the timer stops, the box hides and the
            // text clears. If the box was already idle, only the fade-out runs again.
            if (messageList.Count == 0)
            {
                if (!isEmpty)
                {
                    timer.Stop();
                    
                    this.Visibility = Visibility.Hidden;
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {txtmessage.Content =""; }));
                }
                isEmpty = true;
                this.CloseMessage();
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
                    
                    txtmessage.Content = messageList[0];
                    this.DisplayAnimation();
                }));
                // The shown message is removed only after it has been put into the label, so
                // messageList[0] is always the next one to display.
                messageList.RemoveAt(0);
            }
            txtmessage.Opacity = 0;
        }   

        public static LogTerminal GetInsntance()
        {
            // Created on the first call; every later call returns the same object.
            if (terminal == null)
            {
                terminal = new LogTerminal();
            }
       

            return terminal;
         

        }

        public void NewMessage(String message)
        {
          this.Dispatcher.Invoke(DispatcherPriority.Normal,new System.Action(()=>{this.Visibility = Visibility.Visible; }));

                   DateTime d = DateTime.Now;
                   // The fields are not zero-padded, so 9:05:03 becomes "9:5:3".
                   message = d.Hour.ToString() + ":" + d.Minute.ToString()+":"+ d.Second.ToString() +"   " + message;

                   // When idle, the first tick comes after 100 ms and the border fades in.
                   // Otherwise the message just waits in the queue behind the earlier ones.
                   if (isEmpty)
                   {
                       timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                       this.OpenMessage();

                       isEmpty = false;
                   }
                   isEmpty = false;
               
                    messageList.Add(message);
                    // Calling Start on an already running timer leaves it running, so a burst of
                    // messages is shown one per tick.
                    timer.Start();
        }



        public void  DisplayAnimation()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => {
           
                // Fades only the label from 0 to 1 over 500 ms each time a new message is shown.
                DoubleAnimation animation = new DoubleAnimation(0.0, 1.0,new Duration(new TimeSpan(0,0,0,0,500)));
                txtmessage.BeginAnimation(Label.OpacityProperty, animation);
           
           }));
        }



        public void OpenMessage()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {

                DoubleAnimation animation = new DoubleAnimation(0.0, 1.0, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
                this.BeginAnimation(Border.OpacityProperty, animation);
            }));
        }

        public void CloseMessage()
        {
            
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                // Fades the whole border from 1 to 0 over 500 ms, the reverse of OpenMessage.
                DoubleAnimation animation = new DoubleAnimation(1.0, 0.0, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
                this.BeginAnimation(Border.OpacityProperty, animation);

            }));
           
           
        }
    }
}
