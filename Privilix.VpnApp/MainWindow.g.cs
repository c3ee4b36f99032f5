#nullable enable
#pragma warning disable CS0169
#pragma warning disable CS8305

namespace Privilix.VpnApp
{
    public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class MainWindow_obj1_Bindings: global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IMainWindow_Bindings
        {
            private global::Microsoft.UI.Xaml.Controls.Border obj3;
            private global::Microsoft.UI.Xaml.Controls.Border obj4;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj5;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj6;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj7;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj8;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj9;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj10;
            private global::Microsoft.UI.Xaml.Controls.Border obj11;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj15;
            private global::Microsoft.UI.Xaml.Controls.Button obj17;
            private global::Microsoft.UI.Xaml.Controls.Border obj19;
            private global::Microsoft.UI.Xaml.Controls.Button obj26;
            private global::Microsoft.UI.Xaml.Controls.Border obj28;
            private global::Microsoft.UI.Xaml.Controls.Border obj29;
            private global::Microsoft.UI.Xaml.Controls.Border obj30;
            private global::Microsoft.UI.Xaml.Controls.Border obj31;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj33;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj34;
            private global::Microsoft.UI.Xaml.Controls.Button obj35;
            private global::Microsoft.UI.Xaml.Controls.Border obj42;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj43;
            private global::Microsoft.UI.Xaml.Controls.Border obj44;
            private global::Microsoft.UI.Xaml.Controls.Grid obj45;
            private global::Microsoft.UI.Xaml.Controls.Button obj46;
            private global::Microsoft.UI.Xaml.Controls.Border obj48;
            private global::Microsoft.UI.Xaml.Controls.Button obj75;
            private global::Microsoft.UI.Xaml.Controls.Button obj84;
            private global::Microsoft.UI.Xaml.Controls.Border obj90;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj91;
            private global::Microsoft.UI.Xaml.Controls.Border obj92;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj93;
            private global::Microsoft.UI.Xaml.Controls.Border obj94;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj95;
            private global::Microsoft.UI.Xaml.Controls.Border obj96;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj97;
            private global::Microsoft.UI.Xaml.Controls.Border obj98;
            private global::Microsoft.UI.Xaml.Controls.Border obj99;
            private global::Microsoft.UI.Xaml.Controls.Border obj100;
            private global::Microsoft.UI.Xaml.Controls.Grid obj101;
            private global::Microsoft.UI.Xaml.Controls.Border obj102;
            private global::Microsoft.UI.Xaml.Controls.Border obj103;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj113;
            private global::Microsoft.UI.Xaml.Controls.Button obj115;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj117;
            private global::Microsoft.UI.Xaml.Shapes.Ellipse obj118;
            private global::Microsoft.UI.Xaml.Controls.Button obj120;
            private global::Microsoft.UI.Xaml.Controls.FontIcon obj122;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj125;
            private global::Microsoft.UI.Xaml.Controls.Button obj126;
            private global::Microsoft.UI.Xaml.Controls.Button obj136;
            private global::Microsoft.UI.Xaml.Controls.Button obj137;
            private global::Microsoft.UI.Xaml.Controls.Button obj138;
            private global::Microsoft.UI.Xaml.Controls.Button obj139;
            private global::Microsoft.UI.Xaml.Controls.Button obj140;
            private global::Microsoft.UI.Xaml.Controls.Button obj141;
            private global::Microsoft.UI.Xaml.Controls.Border obj142;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj143;
            private global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate> PendingFunctionBindings;

            /// <summary>
            /// Gets the Enroll property from the x:Bind view model (if there is one).
            /// </summary>
            private bool TryGet_Enroll(out global::Privilix.VpnApp.EnrollViewModel val)
            {
                if (TryGet_(out MainWindow instance) && instance is not null)
                {
                    // Return the property value itself (which may be null)
                    val = instance.Enroll;
                    return true;
                }

                val = default;
                return false;
            }

            /// <summary>
            /// Gets the Enroll.Step property from the x:Bind view model for this expression (if possible).
            /// </summary>
            private bool TryGet_Enroll_Step(out global::System.Int32 val)
            {
                if (TryGet_Enroll(out global::Privilix.VpnApp.EnrollViewModel obj) && 
                    obj is not null)
                {
                    // Return the property value itself (which may be null)
                    val = obj.Step;
                    return true;
                }

                val = default;
                return false;
            }

            /// <summary>
            /// Gets the Enroll.AdminOpen property from the x:Bind view model for this expression (if possible).
            /// </summary>
            private bool TryGet_Enroll_AdminOpen(out global::System.Boolean val)
            {
                if (TryGet_Enroll(out global::Privilix.VpnApp.EnrollViewModel obj) && 
                    obj is not null)
                {
                    // Return the property value itself (which may be null)
                    val = obj.AdminOpen;
                    return true;
                }

                val = default;
                return false;
            }

            /// <summary>
            /// Gets the Enroll.Busy property from the x:Bind view model for this expression (if possible).
            /// </summary>
            private bool TryGet_Enroll_Busy(out global::System.Boolean val)
            {
                if (TryGet_Enroll(out global::Privilix.VpnApp.EnrollViewModel obj) && 
                    obj is not null)
                {
                    // Return the property value itself (which may be null)
                    val = obj.Busy;
                    return true;
                }

                val = default;
                return false;
            }

            /// <summary>
            /// Gets the ViewModel.IsActivated property from the x:Bind view model for this expression (if possible).
            /// </summary>
            private bool TryGet_ViewModel_IsActivated(out global::System.Boolean val)
            {
                if (TryGet_ViewModel(out global::Privilix.VpnApp.VpnViewModel obj) && 
                    obj is not null)
                {
                    // Return the property value itself (which may be null)
                    val = obj.IsActivated;
                    return true;
                }

                val = default;
                return false;
            }

            /// <summary>
            /// Gets the ViewModel.OldTunnel property from the x:Bind view model for this expression (if possible).
            /// </summary>
            private bool TryGet_ViewModel_OldTunnel(out global::System.Boolean val)
            {
                if (TryGet_ViewModel(out global::Privilix.VpnApp.VpnViewModel obj) && 
                    obj is not null)
                {
                    // Return the property value itself (which may be null)
                    val = obj.OldTunnel;
                    return true;
                }

                val = default;
                return false;
            }

            /// <summary>
            /// Gets the ViewModel.FoundLink property from the x:Bind view model for this expression (if possible).
            /// </summary>
            private bool TryGet_ViewModel_FoundLink(out global::System.Boolean val)
            {
                if (TryGet_ViewModel(out global::Privilix.VpnApp.VpnViewModel obj) && 
                    obj is not null)
                {
                    // Return the property value itself (which may be null)
                    val = obj.FoundLink;
                    return true;
                }

                val = default;
                return false;
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Has function with identifier 76470900
            /// and component connection id 3.
            /// Function is associated with property path 'ViewModel.Problem'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Has_76470900(int phase)
            {
                if (!TryGet_ViewModel_Problem(out global::System.String bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Has(bindingFunctionParam0);

                // obj3
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj3, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Has function with identifier 1192964765
            /// and component connection id 4.
            /// Function is associated with property path 'ViewModel.Note'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Has_1192964765(int phase)
            {
                if (!TryGet_ViewModel_Note(out global::System.String bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Has(bindingFunctionParam0);

                // obj4
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj4, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Show function with identifier 2238038775
            /// and component connection id 5.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'home'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Show_2238038775(int phase)
            {
                const global::System.String bindingFunctionParam0 = "home";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Show(bindingFunctionParam1, bindingFunctionParam0);

                // obj5
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj5, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Show function with identifier 4037927936
            /// and component connection id 6.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'enroll'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Show_4037927936(int phase)
            {
                const global::System.String bindingFunctionParam0 = "enroll";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Show(bindingFunctionParam1, bindingFunctionParam0);

                // obj6
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj6, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Show function with identifier 537878971
            /// and component connection id 7.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'protection'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Show_537878971(int phase)
            {
                const global::System.String bindingFunctionParam0 = "protection";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Show(bindingFunctionParam1, bindingFunctionParam0);

                // obj7
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj7, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Show function with identifier 4067096902
            /// and component connection id 8.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'health'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Show_4067096902(int phase)
            {
                const global::System.String bindingFunctionParam0 = "health";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Show(bindingFunctionParam1, bindingFunctionParam0);

                // obj8
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj8, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Show function with identifier 2308323269
            /// and component connection id 9.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'settings'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Show_2308323269(int phase)
            {
                const global::System.String bindingFunctionParam0 = "settings";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Show(bindingFunctionParam1, bindingFunctionParam0);

                // obj9
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj9, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Show function with identifier 106007429
            /// and component connection id 10.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'about'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Show_106007429(int phase)
            {
                const global::System.String bindingFunctionParam0 = "about";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Show(bindingFunctionParam1, bindingFunctionParam0);

                // obj10
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj10, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Activated function with identifier 961772180
            /// and component connection id 11.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.ServiceMissing'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Activated_961772180(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                if (!TryGet_ViewModel_ServiceMissing(out global::System.Boolean bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Activated(bindingFunctionParam0, bindingFunctionParam1);

                // obj11
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj11, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj100, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj101, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj102, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.When function with identifier 170161125
            /// and component connection id 15.
            /// Function is associated with property path 'ViewModel.UpdateAvailable' and parameter value 'ViewModel.UpdateAvailable'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_When_170161125(int phase)
            {
                if (!TryGet_ViewModel_UpdateAvailable(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.When(bindingFunctionParam0);

                // obj15
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj15, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj17, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Has function with identifier 1492437902
            /// and component connection id 19.
            /// Function is associated with property path 'ViewModel.RestoreText'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Has_1492437902(int phase)
            {
                if (!TryGet_ViewModel_RestoreText(out global::System.String bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Has(bindingFunctionParam0);

                // obj19
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj19, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Not function with identifier 2557793548
            /// and component connection id 26.
            /// Function is associated with property path 'ViewModel.Busy'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Not_2557793548(int phase)
            {
                if (!TryGet_ViewModel_Busy(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::System.Boolean staticBindingFunctionResult = Privilix.VpnApp.Ui.Not(bindingFunctionParam0);

                // obj26
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj26, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj115, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj126, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Has function with identifier 2155541611
            /// and component connection id 28.
            /// Function is associated with property path 'ViewModel.ServerProblem'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Has_2155541611(int phase)
            {
                if (!TryGet_ViewModel_ServerProblem(out global::System.String bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Has(bindingFunctionParam0);

                // obj28
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj28, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.When function with identifier 4231198997
            /// and component connection id 29.
            /// Function is associated with property path 'ViewModel.HasServerState' and parameter value 'ViewModel.HasServerState'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_When_4231198997(int phase)
            {
                if (!TryGet_ViewModel_HasServerState(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.When(bindingFunctionParam0);

                // obj29
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj29, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj30, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Unless function with identifier 4231198997
            /// and component connection id 31.
            /// Function is associated with property path 'ViewModel.HasServerState' and parameter value 'ViewModel.HasServerState'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Unless_4231198997(int phase)
            {
                if (!TryGet_ViewModel_HasServerState(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Unless(bindingFunctionParam0);

                // obj31
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj31, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Unless function with identifier 3766905240
            /// and component connection id 33.
            /// Function is associated with property path 'ViewModel.SaveData'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Unless_3766905240(int phase)
            {
                if (!TryGet_ViewModel_SaveData(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Unless(bindingFunctionParam0);

                // obj33
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj33, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj34, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.When function with identifier 3766905240
            /// and component connection id 35.
            /// Function is associated with property path 'ViewModel.SaveData'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_When_3766905240(int phase)
            {
                if (!TryGet_ViewModel_SaveData(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.When(bindingFunctionParam0);

                // obj35
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj35, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Has function with identifier 625550370
            /// and component connection id 42.
            /// Function is associated with property path 'Enroll.Problem'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Has_625550370(int phase)
            {
                if (!TryGet_Enroll_Problem(out global::System.String bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Has(bindingFunctionParam0);

                // obj42
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj42, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Step function with identifier 1140170524
            /// and component connection id 43.
            /// Function is associated with property path 'Enroll.Step' and parameter value 1, 'Enroll.AdminOpen'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Step_1140170524(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 1;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                if (!TryGet_Enroll_AdminOpen(out global::System.Boolean bindingFunctionParam2))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Step(bindingFunctionParam1, bindingFunctionParam0, bindingFunctionParam2);

                // obj43
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj43, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Step function with identifier 2052985591
            /// and component connection id 44.
            /// Function is associated with property path 'Enroll.Step' and parameter value 2, 'Enroll.AdminOpen'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Step_2052985591(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 2;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                if (!TryGet_Enroll_AdminOpen(out global::System.Boolean bindingFunctionParam2))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Step(bindingFunctionParam1, bindingFunctionParam0, bindingFunctionParam2);

                // obj44
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj44, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Step function with identifier 312174034
            /// and component connection id 45.
            /// Function is associated with property path 'Enroll.Step' and parameter value 3, 'Enroll.AdminOpen'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Step_312174034(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 3;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                if (!TryGet_Enroll_AdminOpen(out global::System.Boolean bindingFunctionParam2))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Step(bindingFunctionParam1, bindingFunctionParam0, bindingFunctionParam2);

                // obj45
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj45, staticBindingFunctionResult);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj46, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Step function with identifier 3246146477
            /// and component connection id 48.
            /// Function is associated with property path 'Enroll.Step' and parameter value 4, 'Enroll.AdminOpen'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Step_3246146477(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 4;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                if (!TryGet_Enroll_AdminOpen(out global::System.Boolean bindingFunctionParam2))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Step(bindingFunctionParam1, bindingFunctionParam0, bindingFunctionParam2);

                // obj48
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj48, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Not function with identifier 3018403306
            /// and component connection id 75.
            /// Function is associated with property path 'Enroll.Busy'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Not_3018403306(int phase)
            {
                if (!TryGet_Enroll_Busy(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::System.Boolean staticBindingFunctionResult = Privilix.VpnApp.Ui.Not(bindingFunctionParam0);

                // obj75
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(obj75, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Unless function with identifier 136227336
            /// and component connection id 84.
            /// Function is associated with property path 'ViewModel.IsActivated'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Unless_136227336(int phase)
            {
                if (!TryGet_ViewModel_IsActivated(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.Unless(bindingFunctionParam0);

                // obj84
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj84, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepFill function with identifier 2917712471
            /// and component connection id 90.
            /// Function is associated with property path 'Enroll.Step' and parameter value 4
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepFill_2917712471(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 4;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepFill(bindingFunctionParam1, bindingFunctionParam0);

                // obj90
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(obj90, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepInk function with identifier 2917712471
            /// and component connection id 91.
            /// Function is associated with property path 'Enroll.Step' and parameter value 4
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepInk_2917712471(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 4;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepInk(bindingFunctionParam1, bindingFunctionParam0);

                // obj91
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj91, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepFill function with identifier 3320996998
            /// and component connection id 92.
            /// Function is associated with property path 'Enroll.Step' and parameter value 3
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepFill_3320996998(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 3;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepFill(bindingFunctionParam1, bindingFunctionParam0);

                // obj92
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(obj92, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepInk function with identifier 3320996998
            /// and component connection id 93.
            /// Function is associated with property path 'Enroll.Step' and parameter value 3
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepInk_3320996998(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 3;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepInk(bindingFunctionParam1, bindingFunctionParam0);

                // obj93
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj93, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepFill function with identifier 1754913057
            /// and component connection id 94.
            /// Function is associated with property path 'Enroll.Step' and parameter value 2
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepFill_1754913057(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 2;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepFill(bindingFunctionParam1, bindingFunctionParam0);

                // obj94
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(obj94, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepInk function with identifier 1754913057
            /// and component connection id 95.
            /// Function is associated with property path 'Enroll.Step' and parameter value 2
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepInk_1754913057(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 2;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepInk(bindingFunctionParam1, bindingFunctionParam0);

                // obj95
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj95, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepFill function with identifier 2158197584
            /// and component connection id 96.
            /// Function is associated with property path 'Enroll.Step' and parameter value 1
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepFill_2158197584(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 1;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepFill(bindingFunctionParam1, bindingFunctionParam0);

                // obj96
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(obj96, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.StepInk function with identifier 2158197584
            /// and component connection id 97.
            /// Function is associated with property path 'Enroll.Step' and parameter value 1
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_StepInk_2158197584(int phase)
            {
                const global::System.Int32 bindingFunctionParam0 = 1;

                if (!TryGet_Enroll_Step(out global::System.Int32 bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.StepInk(bindingFunctionParam1, bindingFunctionParam0);

                // obj97
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj97, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.When function with identifier 557512432
            /// and component connection id 98.
            /// Function is associated with property path 'ViewModel.ServiceMissing' and parameter value 'ViewModel.ServiceMissing'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_When_557512432(int phase)
            {
                if (!TryGet_ViewModel_ServiceMissing(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.When(bindingFunctionParam0);

                // obj98
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj98, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.NeedsActivation function with identifier 961772180
            /// and component connection id 99.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.ServiceMissing'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_NeedsActivation_961772180(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                if (!TryGet_ViewModel_ServiceMissing(out global::System.Boolean bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.NeedsActivation(bindingFunctionParam0, bindingFunctionParam1);

                // obj99
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj99, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.When function with identifier 4026860672
            /// and component connection id 103.
            /// Function is associated with property path 'ViewModel.OldTunnel' and parameter value 'ViewModel.OldTunnel'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_When_4026860672(int phase)
            {
                if (!TryGet_ViewModel_OldTunnel(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.When(bindingFunctionParam0);

                // obj103
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj103, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.HeadlineBrush function with identifier 2953632906
            /// and component connection id 113.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.State'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_HeadlineBrush_2953632906(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.HeadlineBrush(bindingFunctionParam0);

                // obj113
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj113, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.ToggleText function with identifier 2953632906
            /// and component connection id 115.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.State'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_ToggleText_2953632906(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                global::System.String staticBindingFunctionResult = Privilix.VpnApp.Ui.ToggleText(bindingFunctionParam0);

                // obj115
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(obj115, staticBindingFunctionResult, null);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(obj120, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.When function with identifier 2557793548
            /// and component connection id 117.
            /// Function is associated with property path 'ViewModel.Busy' and parameter value 'ViewModel.Busy'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_When_2557793548(int phase)
            {
                if (!TryGet_ViewModel_Busy(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.When(bindingFunctionParam0);

                // obj117
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj117, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.OrbFill function with identifier 2953632906
            /// and component connection id 118.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.State'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_OrbFill_2953632906(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.OrbFill(bindingFunctionParam0);

                // obj118
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Shapes_Shape_Stroke(obj118, staticBindingFunctionResult, null);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(obj120, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.OrbGlyph function with identifier 2953632906
            /// and component connection id 122.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.State'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_OrbGlyph_2953632906(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.OrbGlyph(bindingFunctionParam0);

                // obj122
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_IconElement_Foreground(obj122, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.When function with identifier 907979335
            /// and component connection id 125.
            /// Function is associated with property path 'ViewModel.FoundLink' and parameter value 'ViewModel.FoundLink'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_When_907979335(int phase)
            {
                if (!TryGet_ViewModel_FoundLink(out global::System.Boolean bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility staticBindingFunctionResult = Privilix.VpnApp.Ui.When(bindingFunctionParam0);

                // obj125
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj125, staticBindingFunctionResult);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.NavBrush function with identifier 2238038775
            /// and component connection id 136.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'home'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_NavBrush_2238038775(int phase)
            {
                const global::System.String bindingFunctionParam0 = "home";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.NavBrush(bindingFunctionParam1, bindingFunctionParam0);

                // obj136
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(obj136, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.NavBrush function with identifier 4037927936
            /// and component connection id 137.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'enroll'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_NavBrush_4037927936(int phase)
            {
                const global::System.String bindingFunctionParam0 = "enroll";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.NavBrush(bindingFunctionParam1, bindingFunctionParam0);

                // obj137
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(obj137, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.NavBrush function with identifier 537878971
            /// and component connection id 138.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'protection'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_NavBrush_537878971(int phase)
            {
                const global::System.String bindingFunctionParam0 = "protection";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.NavBrush(bindingFunctionParam1, bindingFunctionParam0);

                // obj138
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(obj138, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.NavBrush function with identifier 4067096902
            /// and component connection id 139.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'health'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_NavBrush_4067096902(int phase)
            {
                const global::System.String bindingFunctionParam0 = "health";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.NavBrush(bindingFunctionParam1, bindingFunctionParam0);

                // obj139
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(obj139, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.NavBrush function with identifier 2308323269
            /// and component connection id 140.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'settings'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_NavBrush_2308323269(int phase)
            {
                const global::System.String bindingFunctionParam0 = "settings";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.NavBrush(bindingFunctionParam1, bindingFunctionParam0);

                // obj140
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(obj140, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.NavBrush function with identifier 106007429
            /// and component connection id 141.
            /// Function is associated with property path 'ViewModel.Section' and parameter value 'about'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_NavBrush_106007429(int phase)
            {
                const global::System.String bindingFunctionParam0 = "about";

                if (!TryGet_ViewModel_Section(out global::System.String bindingFunctionParam1))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.NavBrush(bindingFunctionParam1, bindingFunctionParam0);

                // obj141
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(obj141, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.PillBrush function with identifier 2953632906
            /// and component connection id 142.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.State'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_PillBrush_2953632906(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.PillBrush(bindingFunctionParam0);

                // obj142
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(obj142, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.Pill function with identifier 2953632906
            /// and component connection id 143.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.State'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_Pill_2953632906(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                global::System.String staticBindingFunctionResult = Privilix.VpnApp.Ui.Pill(bindingFunctionParam0);

                // obj143
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj143, staticBindingFunctionResult, null);
                }
            }

            /// <summary>
            /// Invoke method for Privilix.VpnApp.Ui.PillInk function with identifier 2953632906
            /// and component connection id 143.
            /// Function is associated with property path 'ViewModel.State' and parameter value 'ViewModel.State'
            /// </summary>
            private void Invoke_Privilix_VpnApp_Ui_M_PillInk_2953632906(int phase)
            {
                if (!TryGet_ViewModel_State(out global::Privilix.VpnClient.VpnState bindingFunctionParam0))
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush staticBindingFunctionResult = Privilix.VpnApp.Ui.PillInk(bindingFunctionParam0);

                // obj143
                if ((phase & ((1 << 0) | (1 << 30) | (1 << 31))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(obj143, staticBindingFunctionResult, null);
                }
            }

            private void CompleteUpdate(int phase)
            {
                var bindingFunctions = PendingFunctionBindings;
                PendingFunctionBindings = new global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();
                foreach (var bindingFunction in bindingFunctions.Values)
                {
                    bindingFunction(phase);
                }
            }
        }
    }
}
