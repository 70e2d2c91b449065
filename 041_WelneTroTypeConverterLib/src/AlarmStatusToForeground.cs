/*
 * Picks a foreground brush for alarm text from a multi-binding. values[0] is the alarm level,
 * values[1] the condition id and values[2] the punch-card result. A Color array passed as the
 * converter parameter serves as a palette and is padded with black so the slots read later exist.
 * Idle punch-card alarms take a slot chosen by punch result, while other Idle alarms and the
 * Informational, Warning and Fault levels use the slot equal to the level's numeric value. Any
 * other level gets black.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Globalization;
using WelneTro.Common;

namespace WelneTro.TypeConverterLib
{
    public class AlarmStatusToForeground : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Only a Brush target is served; any other target type gets null.
            if (targetType != typeof(System.Windows.Media.Brush))
            {
                return(null);
            }

            if (values == null)
            {
                return(null);
            }

            Brush foregroundBrush = null;
            SolidColorBrush solidColorBrush;
            Color brushColor = Colors.Black;
            // An unset level is passed through as UnsetValue, so the binding falls back instead of
            // showing a color built from an unresolved source.
            if (values[0] == System.Windows.DependencyProperty.UnsetValue)
            {
                return(System.Windows.DependencyProperty.UnsetValue);
            }

            List<Color> defaultTextColors;
            // Without a Color array parameter, the palette starts as a single black entry.
            if (parameter == null)
            {
                defaultTextColors = new List<Color>();
                defaultTextColors.Add(brushColor);
            }
            else
            {
                Color[] defaultColorArray = parameter as Color[];
                if (defaultColorArray == null)
                {
                    defaultTextColors = new List<Color>();
                    defaultTextColors.Add(brushColor);
                }
                else
                {
                    defaultTextColors = new List<Color>(defaultColorArray);
                }
            }

            // Pads the palette to eight entries with opaque black: a one-color list gets seven
            // more and a three-color list five, while a list of eight or more is left alone. This
            // keeps slots 0 through 7 readable.
            for(int i=(defaultTextColors.Count - 1); i < 7; i++)
            {
                defaultTextColors.Add(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
            }

            // The level may arrive as any value System.Convert can turn into an int, such as a
            // boxed enum or an integer.
            AlarmLevel level = (AlarmLevel)(System.Convert.ToInt32(values[0]));

            switch (level)
            {
                case AlarmLevel.Idle:
                    // For Idle, the binding must supply the condition id second, and for the
                    // punch-card condition the punch result third, because both are cast directly.
                    AlarmConditionId conditionId = (AlarmConditionId)values[1];

                    if (conditionId == AlarmConditionId.AlarmConditionPunchCard)
                    {
                        PunchCardResult punchResult = (PunchCardResult)values[2];

                        switch (punchResult)
                        {
                            case PunchCardResult.PunchCardInProcess:
                            case PunchCardResult.PunchCardRejectLetterInsert:
                            case PunchCardResult.PunchCardMailPieceWrongSeqInsert:
                            case PunchCardResult.PunchCardMailPieceLoadedFromInvalidState:
                            case PunchCardResult.PunchCardMailPieceLoadedFromMailStop:
                            case PunchCardResult.PunchCardSealedMailPieceToHoldTransport:
                            case PunchCardResult.PunchCardMailPieceLoadedFromFeeder:
                                brushColor = defaultTextColors[4];
                                break;
                            case PunchCardResult.PunchCardMailPieceLoadedFromHoldTransport:
                                brushColor = defaultTextColors[6];
                                break;
                            case PunchCardResult.PunchCardNoStart:
                            case PunchCardResult.PunchCardUnchangedRate:
                            case PunchCardResult.PunchCardMailPieceSealNotAllowed:
                            case PunchCardResult.PunchCardMailPieceSealTooLarge:
                            case PunchCardResult.PunchCardMailPieceSealedInVerticalOrientation:
                            case PunchCardResult.PunchCardMailPieceFewerDepositsBinsMixing:
                            case PunchCardResult.PunchCardInvalidIndiciaInserted:
                            case PunchCardResult.PunchCardInvalidMailPieceInserted:
                                brushColor = defaultTextColors[5];
                                break;
                            // An unlisted punch result keeps the initial black rather than taking
                            // a palette entry.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        brushColor = defaultTextColors[(int)AlarmLevel.Idle];
                    }
                    break;
                case AlarmLevel.Informational:
                    brushColor = defaultTextColors[(int)AlarmLevel.Informational];
                    break;
                case AlarmLevel.Warning:
                    brushColor = defaultTextColors[(int)AlarmLevel.Warning];
                    break;
                case AlarmLevel.Fault:
                    brushColor = defaultTextColors[(int)AlarmLevel.Fault];
                    break;
                default:
                    brushColor = Colors.Black;
                    break;
            }
            solidColorBrush = new SolidColorBrush(brushColor);
            foregroundBrush = solidColorBrush;
            return(foregroundBrush);

        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            return((System.Windows.DependencyProperty.UnsetValue as Object[]));
        }
    }
}
