using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// Whenever you press the ENTER-key anywhere in the Silverlight application,
    /// the default button is automatically executed. No need for focusing or something
    /// like that. You can even have multiple default buttons in your application – 
    /// just create one attached property implementation per button.
    /// </summary>
    /// <remarks>
    /// http://www.artiso.be/en/post/2009/11/Implicit-default-buttons-for-Silverlight-applications.aspx
    /// </remarks>
    /// <example>
    /// 
    /// To make an element defautl attach this behavior
    /// 
    /// <bh:Interaction.Behaviors>
    ///   <i:Defaultbutonbehavior defaultbuttonname="SaveSendbutton" />
    /// </bh:Interaction.Behaviors>
    /// 
    /// where SaveSendbutton is the name of Button that will be 
    /// default when you press Enter key.
    /// Add trigger to that Button element and check whether its visible
    /// or not
    /// 
    /// <Button x:Name="SaveSendbutton">
    ///                 <Button.Style>
    ///                     <Style TargetType="Button">
    ///                         <Style.Triggers>
    ///                             <Trigger Property="Visibility" Value="Visible">
    ///                                 <Setter Property="IsEnabled" Value="True"/>
    ///                             </Trigger>
    ///                             <Trigger Property="Visibility" Value="Collapsed">
    ///                                 <Setter Property="IsEnabled" Value="False"/>
    ///                             </Trigger>
    ///                         </Style.Triggers>
    ///                     </Style>
    ///                 </Button.Style>
    /// </Button>
    /// 
    /// </example>
    public class DefaultButtonBehavior : Behavior<UserControl>
    {
        public string DefaultButtonName { get; set; }

        /// <summary>
        /// KeyDown bubbles up from child controls, so Enter pressed in any focused child reaches
        /// this handler unless a child marks it handled.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.KeyDown += DefaultButtonBehaviorKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyDown -= DefaultButtonBehaviorKeyDown;
        }

        /// <summary>
        /// The button is found by name on every key press, so it can be replaced or renamed at
        /// runtime without reattaching.
        /// </summary>
        private void DefaultButtonBehaviorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (!string.IsNullOrEmpty(DefaultButtonName))
                {

                    var rootElement = sender as UserControl;
                    if (rootElement != null)
                    {
                        var button = rootElement.FindName(DefaultButtonName) as Button;
                        // The IsEnabled check keeps Enter from running a button that the style has
                        // disabled, for example while it is collapsed.
                        if (button != null &&
                            button.IsEnabled)
                        {
                            // Silverlight Button has no public click method; the automation Invoke
                            // pattern raises Click and runs its Command the same way a mouse click
                            // does.
                            var peer = new ButtonAutomationPeer(button);
                            var invoke = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                            if (invoke != null)
                            {
                                invoke.Invoke();
                            }
                        }

                    }
                }
            }
        }
    }
}
