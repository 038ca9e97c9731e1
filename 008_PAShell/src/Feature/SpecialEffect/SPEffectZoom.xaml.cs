/*
 * Drives a zoom-effect settings panel: three snapped sliders pick the kind, segment count and
 * depth, and a dial picks the direction. The constructor fills four option lists from
 * CustomizeSpecialEffectController. Each slider or dial change runs ApplySpecialEffect, which
 * turns the control positions into list indexes, applies them to PreviewView's controller and
 * raises SpecialEffectChanged. SetSpecialEffect works the other way, turning a stored effect into
 * control positions while the slider handlers are detached. PreviewView must be set before any
 * control change reaches ApplySpecialEffect.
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
using System.Collections.Generic;
using System.Windows.Markup;

namespace PAShell.Feature.SpecialEffect
{
    /// <summary>
    /// SPEffectZoom.xaml 的交互逻辑
    /// </summary>
    public partial class SPEffectZoom : UserControl
    {
        /// <summary>
        /// 特殊效果改变事件
        /// </summary>
        public delegate void OnSpecialEffectChanged();
        /// <summary>
        /// Raised at the end of each ApplySpecialEffect call, after the preview has been updated.
        /// </summary>
        public event OnSpecialEffectChanged SpecialEffectChanged;

        /// <summary>
        /// 预览容器
        /// </summary>
        public MonetPreviewView PreviewView { get; set; }

        /// <summary>
        /// Option lists filled once by the constructor. Each control's position is used directly as
        /// an index into its list, so each list needs an entry for every position its control can
        /// take (0 to 3 for the sliders in the XAML).
        /// </summary>
        List<CustomSpecialEffectVarDesc> _zoomTypes = new List<CustomSpecialEffectVarDesc>();
        List<CustomSpecialEffectVarDesc> _zoomSegments = new List<CustomSpecialEffectVarDesc>();
        List<CustomSpecialEffectVarDesc> _zoomDirections = new List<CustomSpecialEffectVarDesc>();
        List<CustomSpecialEffectVarDesc> _zoomDepths = new List<CustomSpecialEffectVarDesc>();

            /// <summary>
            /// 构造函数
            /// </summary>
        public SPEffectZoom()
        {
            InitializeComponent();//从XAML加载相关UI资源，例如:TextBlock、Slider等等

            //如果是在设计状态下，不实现下面的功能，否则会出现加载控件时出错的提示，直接退出函数
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // In the designer the lists stay empty and no slider handlers are attached.
                return;
            }

            //获取相应的内容
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectZoomTypes(ref _zoomTypes);
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectZoomSegments(ref _zoomSegments);
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectZoomDirections(ref _zoomDirections);
            MonetEngine.Controller.CustomizeSpecialEffectController.GetCustomSpecialEffectZoomDepths(ref _zoomDepths);

            // Defaults are set before RegisterEventHandlers, so these assignments do not run
            // ApplySpecialEffect while PreviewView is still unset. A Strata value of 2 selects the
            // third segment entry, which sits under the label 6 in the XAML.
            Slider_Type.Value = 0;
            Slider_Strata.Value = 2;
            Slider_ZoomTools.Value = 0;

            RegisterEventHandlers();
        }

        #region Event Handlers
        /// <summary>
        /// 注册控件事件
        /// </summary>
        private void RegisterEventHandlers()
        {
            this.Slider_Type.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_Type_ValueChanged);
            this.Slider_Strata.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_Strata_ValueChanged);
            this.Slider_ZoomTools.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_ZoomTools_ValueChanged);
        }
        /// <summary>
        /// 注销控件事件
        /// </summary>
        private void UnregisterEventHandlers()
        {
            // Removing a newly created delegate still detaches the one added in
            // RegisterEventHandlers, because delegates compare equal by target and method.
            this.Slider_Type.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(Slider_Type_ValueChanged);
            this.Slider_Strata.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(Slider_Strata_ValueChanged);
            this.Slider_ZoomTools.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(Slider_ZoomTools_ValueChanged);
        }

        /// <summary>
        /// 类型改变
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
        /// <summary>
        /// 缩放工具改变
        /// </summary>
        private void Slider_ZoomTools_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ApplySpecialEffect();
        }
        #endregion

        /// <summary>
        /// 特殊效果应用函数
        /// </summary>
        public void ApplySpecialEffect()
        {
            // Slider values snap to whole ticks, so the cast yields the list index directly.
            CustomSpecialEffectVarDesc zoomType = _zoomTypes[(int)Slider_Type.Value];
            CustomSpecialEffectVarDesc zoomSegment = _zoomSegments[(int)Slider_Strata.Value];
            // The dial angle is scaled to a list index, so each index covers an equal slice of the
            // circle. For example, with eight directions an angle of 100 gives 100 * 8 / 360,
            // which comes to index 2 once truncated.
            CustomSpecialEffectVarDesc zoomDirection = _zoomDirections[(int)(Knob.Angle * _zoomDirections.Count / 360)];
            CustomSpecialEffectVarDesc zoomDepth = _zoomDepths[(int)Slider_ZoomTools.Value];

            // All four descriptors are passed together, so the preview always reflects every
            // control at once, not only the one that moved.
            PreviewView.CustomizeSpecialEffectController.ApplyCustomSpecialEffectZoom(zoomType, zoomSegment, zoomDirection, zoomDepth);

            if (SpecialEffectChanged != null)
                SpecialEffectChanged();
        }

        public void SetSpecialEffect(MonetData.ObjectProperty.PropertyStruct.CustomSpecialEffect specialEffect)
        {
            CustomSpecialEffectVarDesc zoomType = new CustomSpecialEffectVarDesc();
            CustomSpecialEffectVarDesc zoomSegment = new CustomSpecialEffectVarDesc();
            CustomSpecialEffectVarDesc zoomDirection = new CustomSpecialEffectVarDesc();
            CustomSpecialEffectVarDesc zoomDepth = new CustomSpecialEffectVarDesc();
            // TransferToZoomDesc fills the four descriptors from the stored effect. Their
            // IdentifyID values are then used as control positions, the reverse of the indexing in
            // ApplySpecialEffect.
            MonetEngine.Controller.CustomizeSpecialEffectController.TransferToZoomDesc(specialEffect, ref zoomType, ref zoomSegment, ref zoomDirection, ref zoomDepth);

            // Slider handlers are detached while the controls are moved, so these assignments
            // neither re-apply the effect nor raise SpecialEffectChanged.
            UnregisterEventHandlers();
            if (this.Slider_Type.Value != zoomType.IdentifyID)
                Slider_Type.Value = zoomType.IdentifyID;
            if (this.Slider_Strata.Value != zoomSegment.IdentifyID)
                Slider_Strata.Value = zoomSegment.IdentifyID;
            // Inverse of the angle scaling in ApplySpecialEffect: with eight directions, ID 2
            // gives 2 * 360 / 8 = 90 degrees, which maps back to index 2.
            Knob.Angle = zoomDirection.IdentifyID * 360 / _zoomDirections.Count;
            Slider_ZoomTools.Value = zoomDepth.IdentifyID;
            RegisterEventHandlers();
        }

        /// <summary>
        /// Attached in the XAML rather than in RegisterEventHandlers, so it stays attached while
        /// SetSpecialEffect moves the controls.
        /// </summary>
        private void KnobControl_DialFinished(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ApplySpecialEffect();
        }
    }
}
