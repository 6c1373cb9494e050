/*
 * Lets the user edit the list of application users and their permission flags in a DataGrid bound
 * directly to Auth.DBAppCollection, then validates and saves it. Add appends a row with a
 * placeholder login, the password "1234" and every flag on, then selects it through
 * SelectRowByIndex, which uses GetCell and the depth-first FindVisualChild to focus its first
 * cell. Delete refuses to remove the only remaining row. OK checks every row before calling
 * Auth.SaveToFile, while Cancel closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridRow = System.Windows.Controls.DataGridRow;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для DataBaseEditor.xaml
    /// </summary>
    public partial class DataBaseEditor
    {
        /// <summary>
        /// Holds the user collection shown in the grid; rows are added and removed on it directly,
        /// and it is written out only when OK calls SaveToFile.
        /// </summary>
        private readonly Authorization Auth = new Authorization();
        public DataBaseEditor()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid edits this same collection instance, which OK_Click later validates and
            // saves.
            dataGridDB.ItemsSource = Auth.DBAppCollection;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The password "1234" acts as a marker: OK_Click rejects any row that still has it, so
            // a new user must get a real password before saving.
            Auth.DBAppCollection.Add(new Service.DataBaseItem
            {
                Login = "user",
                Password = "1234",
                DBEdit = true,
                ReadConf = true,
                WriteConf = true,
                TechState = true,
                NetConf = true,
                Journal = true,
                Controls = true
            });

            // The new item is the last one, so with three rows afterwards index 2 is selected and
            // its first cell focused.
            SelectRowByIndex(dataGridDB, dataGridDB.Items.Count - 1);
        }

        public static void SelectRowByIndex(DataGrid dataGrid, int rowIndex)
        {
            // Selection is done through SelectedItem, which picks a whole row, so any other
            // selection unit is rejected with ArgumentException.
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.FullRow))
                throw new ArgumentException("The SelectionUnit of the DataGrid must be set to FullRow.");

            // Valid indices run from 0 to Count - 1; on an empty grid every index is rejected.
            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
                throw new ArgumentException(string.Format("{0} is an invalid row index.", rowIndex));

            dataGrid.SelectedItem = dataGrid.Items[rowIndex];

            // set the focus
            DataGridRow rowContainer = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            // ContainerFromIndex gives null when the row has no generated container, as with a row
            // scrolled out of a virtualized grid, so the row is scrolled into view and looked up
            // again; if it is still null, the row stays selected but nothing is focused.
            if (rowContainer == null)
            {
                // bring the data item (row) into view
                dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                rowContainer = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }

            // move focus to the specified column
            if (rowContainer != null)
            {
                DataGridCell cell = GetCell(dataGrid, rowContainer, 0/*column*/);
                if (cell != null)
                    cell.Focus();
            }
        }

        /// <summary>
        /// Returns the cell at the given column index of a row container, or null when the row, its
        /// cells presenter or the cell cannot be obtained.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                // A DataGridRow hosts its cells in a DataGridCellsPresenter inside its template,
                // so that presenter is found by searching the row's visual tree.
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    // try to bring the row into view
                    rowContainer.ApplyTemplate();
                    // ApplyTemplate builds the row's visual tree if it has not been built yet,
                    // after which the search is repeated.
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }

                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    // The cell container can be missing while its column is out of view, so the
                    // grid scrolls to that row and column and the lookup is retried;
                    // dataGrid.Columns must have an entry at this index.
                    if (cell == null)
                    {
                        // bring the column into view
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }

                    return cell;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested itself and then its whole subtree
        /// before the next sibling, so the first match in that order wins; returns null when
        /// nothing matches, including when obj has no children.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj)
            where T : DependencyObject
        {
            // search immediate children first
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                    return (T)child;

                T childOfChild = FindVisualChild<T>(child);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }


        /// <summary>
        /// The guards run in order: a grid with a single row keeps it even if it is selected, and
        /// with more rows a selected row is required.
        /// </summary>
        private void Del_Click(object sender, RoutedEventArgs e)
        {
            if (dataGridDB.Items.Count == 1)
            {
                new DialogMessage("Нельзя удалить последнего пользователя")
                    .ShowDialog();
            }
            else if (dataGridDB.SelectedItem == null)
            {
                new DialogMessage("Не выбран пользователь для удаления")
                    .ShowDialog();
            }
            else
                Auth.DBAppCollection.Remove((DataBaseItem)dataGridDB.SelectedItem);
        }

        /// <summary>
        /// Walks the rows in collection order and stops at the first one with an empty login or the
        /// default password, showing a message and leaving the window open.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            bool good = false;
            foreach (DataBaseItem item in Auth.DBAppCollection)
            {
                if (item.Login == "")
                {
                    new DialogMessage("Задайте непустые логины для всех пользователей !")
                        .ShowDialog(); return;
                }
                if (item.Password == "1234")
                {
                    new DialogMessage("Задайте новый пароль для добавленного пользователя " + item.Login)
                        .ShowDialog(); return;
                }
                // Records whether any row has DBEdit; an empty collection also leaves good false,
                // so saving is refused unless at least one user can still edit this list.
                if (item.DBEdit) good = true;
            }
            if (!good)
            {
                new DialogMessage("Хотя бы один пользователь должен иметь права редактирования этой базы")
                    .ShowDialog();
            }
            else
            {
                // Reached only after every row has passed the checks; the window closes once the
                // file is saved.
                Auth.SaveToFile();
                Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DataGridDB_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are 1-based and padded with a space on each side: index 0 shows " 1 ".
            e.Row.Header = @" " + (e.Row.GetIndex() + 1) + @" ";
        }
    }
}
