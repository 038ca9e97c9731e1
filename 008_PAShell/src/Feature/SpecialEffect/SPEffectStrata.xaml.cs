/*
 * Drives a layered-strips effect panel. Two snapped sliders choose the kind and strip count, and
 * two toggles choose the per-letter and direction styles. The constructor loads four option lists
 * from CustomizeSpecialEffectController. Every slider move or toggle click calls
 * ApplySpecialEffect, which reads all four controls as list indexes, applies them to PreviewView's
 * controller and raises SpecialEffectChanged. SetSpecialEffect positions the controls from a
 * stored effect while every handler is detached. PreviewView must be assigned before the user
 * changes any control.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MonetEngine;
using MonetData;
using PAShell.Core;
using MonetData.Struct;
using MonetEngine.Resource;
using MonetEngine.Controller;
using MonetData.ObjectProperty;
using System.Windows.Markup;
using System.Collections.Generic;

namespace PAShell.Feature.SpecialEffect
{
    /// <summary>
    /// SPEffectStrata.xaml 的交互逻辑
    /// </summary>
    public partial class SPEffectStrata : UserControl
    {
        /// <summary>
        /// 特殊效果改变事件
        /// </summary>
        public delegate void OnSpecialEffectChanged();
        /// <summary>
        /// Raised after each ApplySpecialEffect call, once the preview has taken the new settings.
        /// </summary>
        public event OnSpecialEffectChanged SpecialEffectChanged;

        /// <summary>
        /// 预览容器
        /// </summary>
        public MonetPreviewView PreviewView { get; set; }

        /// <summary>
        /// Filled once in the constructor and indexed by control position. The type list needs
        /// three entries (slider 0 to 2) and the strata list four (slider 0 to 3). The two style
        /// lists are read only at 0 and 1.
        /// </summary>
        List<CustomSpecialEffectVarDesc> _strataTypes = new List<CustomSpecialEffectVarDesc>();
        List<CustomSpecialEffectVarDesc> _stratas = new List<CustomSpecialEffectVarDesc>();
        List<CustomSpecialEffectVarDesc> _letterStyles = new List<CustomSpecialEffectVarDesc>();
        List<CustomSpecialEffectVarDesc> _directionStyles = new List<CustomSpecialEffectVarDesc>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public SPEffectStrata()
        {
            InitializeComponent();//从XAML加载相关UI资源，例如:TextBlock、Slider等等

            //如果是在设计状态下，不实现下面的功能，否则会出现加载控件时出错的提示，直接退出函数
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // In design mode the lists stay empty and no handlers are attached.
                return;
            }

            //获取相应的内容
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectStrataTypes(ref _strataTypes);
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectStratas(ref _stratas);
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectStrataLetterStyles(ref _letterStyles);
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectStrataDirectionStyles(ref _directionStyles);

            // Defaults are set before RegisterEventHandlers, so they do not trigger
            // ApplySpecialEffect before PreviewView exists. Strata 2 selects the third entry,
            // labelled 6 in the XAML.
            Slider_Type.Value = 0;
            Slider_Strata.Value = 2;

            // With these defaults ApplySpecialEffect reads _letterStyles[1] and
            // _directionStyles[0].
            Button_Letter.IsChecked = false;
            Button_Direction.IsChecked = true;

            RegisterEventHandlers();
        }


        #region Event Handlers
        /// <summary>
        /// 注册控件事件
        /// </summary>
        private void RegisterEventHandlers()
        {
            this.Slider_Strata.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_Strata_ValueChanged);
            this.Slider_Type.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_Type_ValueChanged);

            this.Button_Direction.Click += new RoutedEventHandler(Button_Direction_Click);
            this.Button_Letter.Click += new RoutedEventHandler(Button_Letter_Click);
        }
        /// <summary>
        /// 注销控件事件
        /// </summary>
        private void UnregisterEventHandlers()
        {
            // The fresh delegates match the registered ones by target and method, so this detaches
            // all four handlers.
            this.Slider_Strata.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(Slider_Strata_ValueChanged);
            this.Slider_Type.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(Slider_Type_ValueChanged);

            this.Button_Direction.Click -= new RoutedEventHandler(Button_Direction_Click);
            this.Button_Letter.Click -= new RoutedEventHandler(Button_Letter_Click);
        }

        /// <summary>
        /// 方式间隔改变
        /// </summary>
        private void Button_Letter_Click(object sender, RoutedEventArgs e)
        {
            ApplySpecialEffect();
        }
        /// <summary>
        /// 方向间隔改变
        /// </summary>
        private void Button_Direction_Click(object sender, RoutedEventArgs e)
        {
            ApplySpecialEffect();
        }
        /// <summary>
        /// 种类改变
        /// </summary>
        private void Slider_Type_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ApplySpecialEffect();
        }
        /// <summary>
        /// 片数改变
        /// </summary>
        private void Slider_Strata_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ApplySpecialEffect();
        }
        #endregion

        /// <summary>
        /// 特殊效果应用函数
        /// </summary>
        public void ApplySpecialEffect()
        {
            // Snapped slider values are whole numbers, so the casts give valid indexes within the
            // XAML ranges.
            CustomSpecialEffectVarDesc strataType = _strataTypes[(int)Slider_Type.Value];
            CustomSpecialEffectVarDesc strata = _stratas[(int)Slider_Strata.Value];
            // A checked toggle selects entry 0 and an unchecked one entry 1. For example, Per
            // Letter off and Direction on give _letterStyles[1] and _directionStyles[0].
            CustomSpecialEffectVarDesc letterStyle = _letterStyles[((bool)Button_Letter.IsChecked) ? 0 : 1];
            CustomSpecialEffectVarDesc directionStyle = _directionStyles[((bool)Button_Direction.IsChecked) ? 0 : 1];

            // All four choices are sent together, so the preview reflects the full control state
            // after any single change.
            PreviewView.CustomizeSpecialEffectController.ApplyCustomSpecialEffectStrata(strataType, strata, letterStyle, directionStyle);

            if (SpecialEffectChanged != null)
                SpecialEffectChanged();
        }

        public void SetSpecialEffect(MonetData.ObjectProperty.PropertyStruct.CustomSpecialEffect specialEffect)
        {
            CustomSpecialEffectVarDesc strataType = new CustomSpecialEffectVarDesc();
            CustomSpecialEffectVarDesc strata = new CustomSpecialEffectVarDesc();
            CustomSpecialEffectVarDesc letterStyle = new CustomSpecialEffectVarDesc();
            CustomSpecialEffectVarDesc directionStyle = new CustomSpecialEffectVarDesc();
            // TransferToStrataDesc fills the four descriptors from the stored effect. Their
            // IdentifyID values become the slider positions and toggle states below.
            MonetEngine.Controller.CustomizeSpecialEffectController.TransferToStrataDesc(specialEffect, ref strataType, ref strata, ref letterStyle, ref directionStyle);

            // Handlers are detached so that loading a stored effect neither re-applies it nor
            // raises SpecialEffectChanged.
            UnregisterEventHandlers();
            Slider_Type.Value = strataType.IdentifyID;
            Slider_Strata.Value = strata.IdentifyID;
            // Inverse of the toggle mapping in ApplySpecialEffect: ID 0 checks the toggle, and any
            // other ID unchecks it.
            Button_Letter.IsChecked = letterStyle.IdentifyID == 0;
            Button_Direction.IsChecked = directionStyle.IdentifyID == 0;
            RegisterEventHandlers();
        }
    }
}
