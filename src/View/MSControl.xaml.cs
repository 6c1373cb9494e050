/*
 * Code-behind for a control whose handlers take the ConfiguratorViewModel from DataContext and
 * push view state into it. Thirteen SMS check boxes form a filter: box 1 acts as a master that
 * sets the other twelve, and any change packs all thirteen into a bit mask passed to
 * SetMSMSGFilter. Selecting the third tab of MainTab turns on state refresh for the selected MS
 * and runs MSstat, while leaving that tab or calling CancelStatePolling turns refresh off and
 * aborts polling. Losing focus on nServer stores its text in settings.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Fiber.Model;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for MSControl.xaml
    /// </summary>
    public partial class MSControl : System.Windows.Controls.UserControl
    {
        
        public MSControl()
        {
            InitializeComponent();
        }

        private void OnIfTypeClick(object sender, RoutedEventArgs e)
        {
            // Without a view model there is nothing to update, and the null from the cast below
            // would throw on the property access.
            if (DataContext == null) return;
            // The assignment below writes the current value back, so the IsCurChanEnabled setter
            // runs again with unchanged data.
            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;

            //Показываем и скрываем при входах/выходах
            vm.IsCurChanEnabled = vm.IsCurChanEnabled;
        }
        
        private void OnMainFilterClick(object sender, RoutedEventArgs e)
        {
        }

        private void SetFilter()
        {
        }

        private void OnFilterClick(object sender, RoutedEventArgs e)
        {
        }

//--------------------- SMS фильтр -----------------------------------

        /// <summary>
        /// Проверка Фильтра
        /// </summary>
        private void SetFilterSMS()
        {
            // Box n adds bit 2^(n-1). With boxes 1 and 3 checked the mask is 1 + 4 = 5, and with
            // all thirteen it is 8191. IsChecked.Value needs every box to hold true or false, not
            // null.
            int flt = 0;
            if (SMS_CBox1.IsChecked.Value) flt++;
            if (SMS_CBox2.IsChecked.Value) flt += 2;
            if (SMS_CBox3.IsChecked.Value) flt += 4;
            if (SMS_CBox4.IsChecked.Value) flt += 8;
            if (SMS_CBox5.IsChecked.Value) flt += 16;
            if (SMS_CBox6.IsChecked.Value) flt += 32;
            if (SMS_CBox7.IsChecked.Value) flt += 64;
            if (SMS_CBox8.IsChecked.Value) flt += 128;
            if (SMS_CBox9.IsChecked.Value) flt += 256;
            if (SMS_CBox10.IsChecked.Value) flt += 512;
            if (SMS_CBox11.IsChecked.Value) flt += 1024;
            if (SMS_CBox12.IsChecked.Value) flt += 2048;
            if (SMS_CBox13.IsChecked.Value) flt += 4096;


            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;
            // The same mask goes to SetMSMSGFilter twice, first with true and then with false.
            vm.SetMSMSGFilter(flt, true);
            vm.SetMSMSGFilter(flt, false);
        }

        private void OnFilterSMSClick(object sender, RoutedEventArgs e)
        {
            // When a child box is cleared while master box 1 is on, not every box is checked any
            // more, so the master is cleared too. Its handlers are detached around that change so
            // OnMainFilterSMSClick does not fire and copy the false state onto all children.
            if (SMS_CBox1.IsChecked == true && e.RoutedEvent.Name == "Unchecked")
            {
                SMS_CBox1.Checked -= OnMainFilterSMSClick;
                SMS_CBox1.Unchecked -= OnMainFilterSMSClick;
                SMS_CBox1.IsChecked = false;
                SMS_CBox1.Checked += OnMainFilterSMSClick;
                SMS_CBox1.Unchecked += OnMainFilterSMSClick;
            }
            // This runs after any child change, so the mask reflects the boxes as they stand after
            // the master adjustment.
            SetFilterSMS();
        }

        private void OnMainFilterSMSClick(object sender, RoutedEventArgs e)
        {
            // Child handlers are detached first, because otherwise each of the twelve assignments
            // below would call OnFilterSMSClick and send the filter again.
            SMS_CBox2.Checked -= OnFilterSMSClick;
            SMS_CBox2.Unchecked -= OnFilterSMSClick;
            SMS_CBox3.Checked -= OnFilterSMSClick;
            SMS_CBox3.Unchecked -= OnFilterSMSClick;
            SMS_CBox4.Checked -= OnFilterSMSClick;
            SMS_CBox4.Unchecked -= OnFilterSMSClick;
            SMS_CBox5.Checked -= OnFilterSMSClick;
            SMS_CBox5.Unchecked -= OnFilterSMSClick;
            SMS_CBox6.Checked -= OnFilterSMSClick;
            SMS_CBox6.Unchecked -= OnFilterSMSClick;
            SMS_CBox7.Checked -= OnFilterSMSClick;
            SMS_CBox7.Unchecked -= OnFilterSMSClick;
            SMS_CBox8.Checked -= OnFilterSMSClick;
            SMS_CBox8.Unchecked -= OnFilterSMSClick;
            SMS_CBox9.Checked -= OnFilterSMSClick;
            SMS_CBox9.Unchecked -= OnFilterSMSClick;
            SMS_CBox10.Checked -= OnFilterSMSClick;
            SMS_CBox10.Unchecked -= OnFilterSMSClick;
            SMS_CBox11.Checked -= OnFilterSMSClick;
            SMS_CBox11.Unchecked -= OnFilterSMSClick;
            SMS_CBox12.Checked -= OnFilterSMSClick;
            SMS_CBox12.Unchecked -= OnFilterSMSClick;
            SMS_CBox13.Checked -= OnFilterSMSClick;
            SMS_CBox13.Unchecked -= OnFilterSMSClick;

            // Every child copies the master's state, so checking box 1 checks all thirteen (mask
            // 8191) and clearing it clears all of them (mask 0).
            SMS_CBox2.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox3.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox4.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox5.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox6.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox7.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox8.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox9.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox10.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox11.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox12.IsChecked = SMS_CBox1.IsChecked;
            SMS_CBox13.IsChecked = SMS_CBox1.IsChecked;

            SetFilterSMS();

            // Handlers are reattached only after the mask is sent, so later single clicks on
            // children go through OnFilterSMSClick again.
            SMS_CBox2.Checked += OnFilterSMSClick;
            SMS_CBox2.Unchecked += OnFilterSMSClick;
            SMS_CBox3.Checked += OnFilterSMSClick;
            SMS_CBox3.Unchecked += OnFilterSMSClick;
            SMS_CBox4.Checked += OnFilterSMSClick;
            SMS_CBox4.Unchecked += OnFilterSMSClick;
            SMS_CBox5.Checked += OnFilterSMSClick;
            SMS_CBox5.Unchecked += OnFilterSMSClick;
            SMS_CBox6.Checked += OnFilterSMSClick;
            SMS_CBox6.Unchecked += OnFilterSMSClick;
            SMS_CBox7.Checked += OnFilterSMSClick;
            SMS_CBox7.Unchecked += OnFilterSMSClick;
            SMS_CBox8.Checked += OnFilterSMSClick;
            SMS_CBox8.Unchecked += OnFilterSMSClick;
            SMS_CBox9.Checked += OnFilterSMSClick;
            SMS_CBox9.Unchecked += OnFilterSMSClick;
            SMS_CBox10.Checked += OnFilterSMSClick;
            SMS_CBox10.Unchecked += OnFilterSMSClick;
            SMS_CBox11.Checked += OnFilterSMSClick;
            SMS_CBox11.Unchecked += OnFilterSMSClick;
            SMS_CBox12.Checked += OnFilterSMSClick;
            SMS_CBox12.Unchecked += OnFilterSMSClick;
            SMS_CBox13.Checked += OnFilterSMSClick;
            SMS_CBox13.Unchecked += OnFilterSMSClick;
        }

     //------------------------------------------------------

        /// <summary>
        /// Отменяет авто Обновление
        /// </summary>
        public void CancelStatePolling()
        {
            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;

            if (vm != null && vm.SelectedMS != null)
            {
                // Returning to the first tab and clearing Refresh before PollingAbort leaves the
                // control in the same non-polling state that leaving the state tab produces.
                MainTab.SelectedIndex = 0; // устанавливаем на первую вкладку
                vm.SelectedMS.State.Refresh = false;
                vm.PollingAbort();
            }
        }

        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            System.Windows.Controls.TabControl tc = sender as System.Windows.Controls.TabControl;
            if (tc == null) return;

            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;
            if (vm == null) return;

            if (vm.SelectedMS == null) return;

            // Index 2 is the polled tab: entering it starts refresh, and selecting any other tab
            // stops it.
            if (tc.SelectedIndex == 2)
            {
                // If Refresh is already on, polling is running, and MSstat would otherwise be
                // called a second time.
                if (vm.SelectedMS.State.Refresh) return; // уже идет обновление?

                vm.SelectedMS.State.Refresh = true;
                // Refresh stays set even when MSstat cannot execute, so the flag can be on with no
                // call made.
                if (vm.MSstat.CanExecute)
                {
                    vm.MSstat.DoExecute(false);
                }
            }
            else
            {
                // Any other index clears Refresh and aborts polling, even when none was running.
                vm.SelectedMS.State.Refresh = false;
                vm.PollingAbort();
            }
        }

        private void OnLostFocus(object sender, EventArgs e)
        {
            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;
            if (vm != null)
            {
                // The nServer text is passed exactly as typed whenever focus leaves the field,
                // empty text included, with no check here.
                vm.AddServerToSettings(nServer.Text);
            }
        }
    }
}
