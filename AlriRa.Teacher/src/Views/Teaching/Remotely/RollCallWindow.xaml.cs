/*
 * Picks a random set of students from the view model's student list into its call list. Loading
 * keeps the DataContext as the view model. Start reads the wanted count from the checked radio
 * button's Tag, switches the visible panels and draws. The redraw button draws again only while
 * callBtn shows the invite label, so a draw needs the window loaded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using AlriRa.Teacher.ViewModels.RemoteLive;
using AlriRa.Windows.Controls;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// RollCallWindow
    /// </summary>
    public partial class RollCallWindow : Window
    {
        /// <summary>
        /// Set only in Loaded, and only when the DataContext is a RemotelyViewModel; otherwise it
        /// stays null.
        /// </summary>
        private RemotelyViewModel VM;
        /// <summary>
        /// 随机点名的人数
        /// </summary>
        private int StuNumber;
        public RollCallWindow()
        {
            InitializeComponent();
            Loaded += RollCallWindow_Loaded;
        }

        void RollCallWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is RemotelyViewModel remotelyViewModel) VM = remotelyViewModel;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// 开始点名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Start_Click(object sender, RoutedEventArgs e)
        {
            var rd = spCount.Children.OfType<RadioButton>().Where(x => x.IsChecked == true).FirstOrDefault();
            if (rd != null)
            {
                // The count comes from the radio button's Tag; with none checked, StuNumber keeps
                // its previous value, which is 0 at first.
                StuNumber = int.Parse(rd.Tag.ToString(), System.Globalization.CultureInfo.CurrentCulture);
            }

            sp.Visibility = Visibility.Collapsed;
            sp1.Visibility = Visibility.Visible;
            sp3.Visibility = Visibility.Collapsed;
            sp3.Visibility = Visibility.Visible;
            RandomCall();
        }

        /// <summary>
        /// 随机学生
        /// </summary>
        private void RandomCall()
        {
            VM.CallStuList.Clear();
            // When the class has no more students than requested, everyone is called, e.g. 5
            // students with a count of 10 puts all 5 in the list.
            if (VM.StudentInfoList.Count <= StuNumber)
            {
                VM.CallStuList.AddRange(VM.StudentInfoList);
                return;
            }

            Random random = new();
            int rd;
            List<int> list = new();
            // A repeated index raises i again, so the loop runs until StuNumber distinct indexes
            // are collected, e.g. 3 distinct indexes out of 30 students.
            for (int i = StuNumber; i > 0; i--)
            {
                rd = random.Next(VM.StudentInfoList.Count);
                if (!list.Contains(rd))
                {
                    list.Add(rd);
                }
                else
                {
                    i++;
                }
            }
            // Students are added in the order their indexes were drawn.
            foreach (int item in list)
            {
                VM.CallStuList.Add(VM.StudentInfoList[item]);
            }
        }

        /// <summary>
        /// 重新点名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Random_Click(object sender, RoutedEventArgs e)
        {
            // Any other label means a mic link is running, so the draw is refused with a toast
            // instead.
            if(callBtn.Content.ToString() != "邀请连麦")
            {
                Toast.Show("正在连麦中,请结束连麦后再操作", 2048);
                return;
            }
            RandomCall();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any exception from DragMove is ignored, so a failed drag leaves the window as it
                // was.
                DragMove();
            }
            catch
            { }
        }
    }
}
