/*
 * Settable data holder pairing a parent class ID and full name with an object class ID and an
 * IncludingSubs flag.
 */
using System;
using WelneTro.UiObject;

namespace SyvoRo.Data
{
    public class UngroupNameObjectBindingStruct
    {
        public UiClassID ParentClassId { get; set; }
        public String ParentFullName { get; set; }
        public UiClassID ObjectClassId { get; set; }
        public bool IncludingSubs { get; set; }
    }
}
