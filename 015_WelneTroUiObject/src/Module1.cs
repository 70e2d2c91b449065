/*
 * Low-level helpers over fixed 32-bit memory layouts. Element constructors, assignments and pair
 * builders set a leading 4- or 8-byte field directly and hand the next field, at offset 4, 8 or
 * 16, to fca, fmi or flk. Two-word smart-pointer slots are zeroed and then swapped so that
 * ownership moves. Three-word vector blocks (begin, end, capacity end) hold 16-byte ActPackage or
 * 24-byte ActItem elements; counts come from pointer subtraction and shifts, element walks use
 * fixed strides and call fos or ffb per element, and range copies call fph per element and return
 * the next destination. Pointers are stored and read as 32-bit ints throughout, so these layouts
 * fit only a 32-bit process.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Constructs an element in place at _Ptr from _Val: the 8-byte leading field is copied
    /// directly and the field at offset 8 goes to fca. A null _Ptr makes it return without writing.
    /// The done flag stays false only if fca throws, and only then does the finally block pass the
    /// same address to the two-argument delete.
    /// </summary>
    internal static unsafe void eru(std.akw* noname, std.ajs* _Ptr, std.ajs* _Val)
    {
        std.ajs* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            *(long*)_Ptr = *(long*)_Val;
            // The second field starts at offset 8 because the first is 8 bytes wide; the 4-byte
            // variants further down pass offset 4 instead.
            fca((ATL.dk*)((nint)_Ptr + 8), (ATL.dk*)((nint)_Val + 8));
            done = true;
        }
        finally
        {
            // Reached with done still false only when a call inside the try block threw.
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Same guarded construction, but the element has two parts: a DevicePointCompleteKey at offset
    /// 0 handled by fmi and a CServerAlarmEventBlockedTimePeriod at offset 16 handled by flk, so
    /// the key occupies the first 16 bytes. If fmi throws, flk never runs.
    /// </summary>
    internal static unsafe void erw(std.ali* noname, std.ajr* _Ptr, std.ajr* _Val)
    {
        std.ajr* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            fmi((DevicePointCompleteKey*)_Ptr, (DevicePointCompleteKey*)_Val);
            flk((CServerAlarmEventBlockedTimePeriod*)((nint)_Ptr + 16), (CServerAlarmEventBlockedTimePeriod*)((nint)_Val + 16));
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Returns its argument unchanged; erz, esb, esd, esf, esh and esj do the same for their own
    /// types.
    /// </summary>
    internal unsafe static std.ajb* erx(std.ajb* noname)
    {
        return noname;
    }

    internal unsafe static std.ajj* erz(std.ajj* noname)
    {
        return noname;
    }

    internal unsafe static std.ajl* esb(std.ajl* noname)
    {
        return noname;
    }

    internal unsafe static std.aiz* esd(std.aiz* noname)
    {
        return noname;
    }

    internal unsafe static std.ajd* esf(std.ajd* noname)
    {
        return noname;
    }

    internal unsafe static std.ajf* esh(std.ajf* noname)
    {
        return noname;
    }

    internal unsafe static std.ajh* esj(std.ajh* noname)
    {
        return noname;
    }

    /// <summary>
    /// The iterator is a single 32-bit address, so dereferencing just reads its first word as the
    /// current element pointer.
    /// </summary>
    internal unsafe static CServerAlarmFilterType* eso(std.aig* noname)
    {
        return (CServerAlarmFilterType*)(*(int*)noname);
    }

    /// <summary>
    /// Advances by 12 bytes, one CServerAlarmFilterType element; from 0x100 it moves to 0x10C. It
    /// returns the same iterator so calls can chain.
    /// </summary>
    internal unsafe static std.aig* esp(std.aig* noname)
    {
        *(int*)noname += 12;
        return noname;
    }

    /// <summary>
    /// Inequality compares only the stored addresses; esu is the matching equality test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool esq(std.aig* noname, std.aig* _Right)
    {
        return (byte)((*(int*)noname != *(int*)_Right) ? 1u : 0u) != 0;
    }

    /// <summary>
    /// Same as eso but for CServerAlarmFilterConditionType elements.
    /// </summary>
    internal unsafe static CServerAlarmFilterConditionType* esr(std.aih* noname)
    {
        return (CServerAlarmFilterConditionType*)(*(int*)noname);
    }

    /// <summary>
    /// Steps by 24 bytes per element, for example from 0x100 to 0x118.
    /// </summary>
    internal unsafe static std.aih* ess(std.aih* noname)
    {
        *(int*)noname += 24;
        return noname;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool est(std.aih* noname, std.aih* _Right)
    {
        return (byte)((*(int*)noname != *(int*)_Right) ? 1u : 0u) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool esu(std.aig* noname, std.aig* _Right)
    {
        return (byte)((*(int*)noname == *(int*)_Right) ? 1u : 0u) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool esv(std.aih* noname, std.aih* _Right)
    {
        return (byte)((*(int*)noname == *(int*)_Right) ? 1u : 0u) != 0;
    }

    /// <summary>
    /// Has no body, so calling it with any pair of iterators changes nothing; esx is the same.
    /// </summary>
    internal unsafe static void esw(std.aig* noname, std.aig* _First)
    {
    }

    internal unsafe static void esx(std.aih* noname, std.aih* _First)
    {
    }

    /// <summary>
    /// Guarded construction like eru, but the whole element is built by etp, so the two-word slot
    /// at offset 4 of _Val is left zeroed once this returns.
    /// </summary>
    internal unsafe static void esy(std.amn* noname, std.ajn* _Ptr, std.aip* _Val)
    {
        std.ajn* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            etp(_Ptr, _Val);
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Same steps as erw but reads its source as std.aml; offsets 0 and 16 must match that type's
    /// layout.
    /// </summary>
    internal unsafe static void eta(std.ali* noname, std.ajr* _Ptr, std.aml* _Val)
    {
        std.ajr* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            fmi((DevicePointCompleteKey*)_Ptr, (DevicePointCompleteKey*)_Val);
            flk((CServerAlarmEventBlockedTimePeriod*)((nint)_Ptr + 16), (CServerAlarmEventBlockedTimePeriod*)((nint)_Val + 16));
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Variant with a 4-byte leading field: the int is copied and fca receives offset 4; null and
    /// failure handling match eru.
    /// </summary>
    internal unsafe static void etb(std.akg* noname, std.ajp* _Ptr, std.aju* _Val)
    {
        std.ajp* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            *(int*)_Ptr = *(int*)_Val;
            fca((ATL.dk*)((nint)_Ptr + 4), (ATL.dk*)((nint)_Val + 4));
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Identical in body to etb; only the pointer types differ.
    /// </summary>
    internal unsafe static void etc(std.akm* noname, std.ajm* _Ptr, std.ajv* _Val)
    {
        std.ajm* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            *(int*)_Ptr = *(int*)_Val;
            fca((ATL.dk*)((nint)_Ptr + 4), (ATL.dk*)((nint)_Val + 4));
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Variant with an 8-byte leading field and fca at offset 8, matching eru.
    /// </summary>
    internal unsafe static void etd(std.akr* noname, std.ajt* _Ptr, std.ajw* _Val)
    {
        std.ajt* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            *(long*)_Ptr = *(long*)_Val;
            fca((ATL.dk*)((nint)_Ptr + 8), (ATL.dk*)((nint)_Val + 8));
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Same body as eru, taking its source as std.ajx.
    /// </summary>
    internal unsafe static void ete(std.akw* noname, std.ajs* _Ptr, std.ajx* _Val)
    {
        std.ajs* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            *(long*)_Ptr = *(long*)_Val;
            fca((ATL.dk*)((nint)_Ptr + 8), (ATL.dk*)((nint)_Val + 8));
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Assignment form of etb with no null check or cleanup: copies the int, passes offset 4 to fca
    /// and returns the target so assignments can chain. eti, etj and etk follow the same pattern
    /// with 4- or 8-byte leading fields.
    /// </summary>
    internal unsafe static std.ajp* eth(std.ajp* noname, std.ajp* _Right)
    {
        *(int*)noname = *(int*)_Right;
        fca((ATL.dk*)((nint)noname + 4), (ATL.dk*)((nint)_Right + 4));
        return noname;
    }

    internal unsafe static std.ajm* eti(std.ajm* noname, std.ajm* _Right)
    {
        *(int*)noname = *(int*)_Right;
        fca((ATL.dk*)((nint)noname + 4), (ATL.dk*)((nint)_Right + 4));
        return noname;
    }

    internal unsafe static std.ajt* etj(std.ajt* noname, std.ajt* _Right)
    {
        *(long*)noname = *(long*)_Right;
        fca((ATL.dk*)((nint)noname + 8), (ATL.dk*)((nint)_Right + 8));
        return noname;
    }

    internal unsafe static std.ajs* etk(std.ajs* noname, std.ajs* _Right)
    {
        *(long*)noname = *(long*)_Right;
        fca((ATL.dk*)((nint)noname + 8), (ATL.dk*)((nint)_Right + 8));
        return noname;
    }

    /// <summary>
    /// Assigns the key with fmi and then the period at offset 16 with flk, in the same order and
    /// layout as the constructors.
    /// </summary>
    internal unsafe static std.ajr* etm(std.ajr* noname, std.ajr* _Right)
    {
        fmi((DevicePointCompleteKey*)noname, (DevicePointCompleteKey*)_Right);
        flk((CServerAlarmEventBlockedTimePeriod*)((nint)noname + 16), (CServerAlarmEventBlockedTimePeriod*)((nint)_Right + 16));
        return noname;
    }

    /// <summary>
    /// Moves the two-word slot at offset 4 of _Right into noname. The target slot is set to zero
    /// and then swapped word for word with the source. Example: source {A, R} and zeroed target {0,
    /// 0} become target {A, R} and source {0, 0}. The leading int is copied plainly.
    /// </summary>
    internal unsafe static std.ajn* etp(std.ajn* noname, std.aip* _Right)
    {
        std.tr1.acv* ptr = (std.tr1.acv*)((nint)_Right + 4);
        *(int*)noname = *(int*)_Right;
        std.tr1.acv* ptr2 = (std.tr1.acv*)((nint)noname + 4);
        *(int*)ptr2 = 0;
        *(int*)((nint)ptr2 + 4) = 0;
        // When noname and _Right are the same object, the zeroing above has already cleared the
        // shared slot and the swap is skipped, so the slot ends empty.
        if (ptr2 != ptr)
        {
            // Swaps the count-base words first and then the object-pointer words; each is an
            // independent exchange through a temporary, so the order does not change the result.
            std.tr1._Ref_count_base* rep = (std.tr1._Ref_count_base*)(*(int*)((nint)ptr2 + 4));
            *(int*)((nint)ptr2 + 4) = *(int*)((nint)ptr + 4);
            *(int*)((nint)ptr + 4) = (int)rep;
            CDeviceActInfo* info = (CDeviceActInfo*)(*(int*)ptr2);
            *(int*)ptr2 = *(int*)ptr;
            *(int*)ptr = (int)info;
        }
        return noname;
    }

    /// <summary>
    /// Same as etm but reads the source as std.aml.
    /// </summary>
    internal unsafe static std.ajr* etr(std.ajr* noname, std.aml* _Right)
    {
        fmi((DevicePointCompleteKey*)noname, (DevicePointCompleteKey*)_Right);
        flk((CServerAlarmEventBlockedTimePeriod*)((nint)noname + 16), (CServerAlarmEventBlockedTimePeriod*)((nint)_Right + 16));
        return noname;
    }

    /// <summary>
    /// Assigns from a different source type with the same layout: an int at offset 0 and fca at
    /// offset 4; ett is identical for std.ajm.
    /// </summary>
    internal unsafe static std.ajp* ets(std.ajp* noname, std.aju* _Right)
    {
        *(int*)noname = *(int*)_Right;
        fca((ATL.dk*)((nint)noname + 4), (ATL.dk*)((nint)_Right + 4));
        return noname;
    }

    internal unsafe static std.ajm* ett(std.ajm* noname, std.ajv* _Right)
    {
        *(int*)noname = *(int*)_Right;
        fca((ATL.dk*)((nint)noname + 4), (ATL.dk*)((nint)_Right + 4));
        return noname;
    }

    /// <summary>
    /// The 8-byte form, with fca at offset 8; etv is identical for std.ajs.
    /// </summary>
    internal unsafe static std.ajt* etu(std.ajt* noname, std.ajw* _Right)
    {
        *(long*)noname = *(long*)_Right;
        fca((ATL.dk*)((nint)noname + 8), (ATL.dk*)((nint)_Right + 8));
        return noname;
    }

    internal unsafe static std.ajs* etv(std.ajs* noname, std.ajx* _Right)
    {
        *(long*)noname = *(long*)_Right;
        fca((ATL.dk*)((nint)noname + 8), (ATL.dk*)((nint)_Right + 8));
        return noname;
    }

    internal unsafe static CServerAlarmFilterType* etw(CServerAlarmFilterType* noname)
    {
        return noname;
    }

    internal unsafe static CServerAlarmFilterConditionType* etx(CServerAlarmFilterConditionType* noname)
    {
        return noname;
    }

    /// <summary>
    /// Builds a pair from two separate values: *_Val1 becomes the 4-byte first member and _Val2
    /// goes to fca for the member at offset 4. etz, eua and eub do the same for int, long and
    /// ulong, and the 8-byte types put the second member at offset 8.
    /// </summary>
    internal unsafe static std.anc* ety(std.anc* noname, uint* _Val1, ATL.dk* _Val2)
    {
        *(int*)noname = *(int*)_Val1;
        fca((ATL.dk*)((nint)noname + 4), _Val2);
        return noname;
    }

    internal unsafe static std.anf* etz(std.anf* noname, int* _Val1, ATL.dk* _Val2)
    {
        *(int*)noname = *_Val1;
        fca((ATL.dk*)((nint)noname + 4), _Val2);
        return noname;
    }

    internal unsafe static std.ang* eua(std.ang* noname, long* _Val1, ATL.dk* _Val2)
    {
        *(long*)noname = *_Val1;
        fca((ATL.dk*)((nint)noname + 8), _Val2);
        return noname;
    }

    internal unsafe static std.anh* eub(std.anh* noname, ulong* _Val1, ATL.dk* _Val2)
    {
        *(long*)noname = *(long*)_Val1;
        fca((ATL.dk*)((nint)noname + 8), _Val2);
        return noname;
    }

    /// <summary>
    /// Builds a key/period pair from separate parts: fmi fills the first 16 bytes from _Val1 and
    /// flk fills from offset 16 using _Val2. euk has the same body.
    /// </summary>
    internal unsafe static std.anl* eud(std.anl* noname, DevicePointCompleteKey* _Val1, CServerAlarmEventBlockedTimePeriod* _Val2)
    {
        fmi((DevicePointCompleteKey*)noname, _Val1);
        flk((CServerAlarmEventBlockedTimePeriod*)((nint)noname + 16), _Val2);
        return noname;
    }

    /// <summary>
    /// Builds a pair from a uint and a slot taken by move: the slot at offset 4 is zeroed and then
    /// swapped with *_Val2, so _Val2 is left zeroed, as in etp.
    /// </summary>
    internal unsafe static std.ane* eug(std.ane* noname, uint* _Val1, std.tr1.acv* _Val2)
    {
        *(int*)noname = *(int*)_Val1;
        std.tr1.acv* ptr = (std.tr1.acv*)((nint)noname + 4);
        *(int*)ptr = 0;
        *(int*)((nint)ptr + 4) = 0;
        // If _Val2 already points at the pair's own slot, the slot simply stays zeroed.
        if (ptr != _Val2)
        {
            std.tr1._Ref_count_base* rep = (std.tr1._Ref_count_base*)(*(int*)((nint)ptr + 4));
            *(int*)((nint)ptr + 4) = *(int*)((nint)_Val2 + 4);
            *(int*)((nint)_Val2 + 4) = (int)rep;
            CDeviceActInfo* info = (CDeviceActInfo*)(*(int*)ptr);
            *(int*)ptr = *(int*)_Val2;
            *(int*)_Val2 = (int)info;
        }
        return noname;
    }

    internal unsafe static CServerAlarmEventBlockedTimePeriod* euh(CServerAlarmEventBlockedTimePeriod* noname)
    {
        return noname;
    }

    internal unsafe static DevicePointCompleteKey* euj(DevicePointCompleteKey* noname)
    {
        return noname;
    }

    internal unsafe static std.anl* euk(std.anl* noname, DevicePointCompleteKey* _Val1, CServerAlarmEventBlockedTimePeriod* _Val2)
    {
        fmi((DevicePointCompleteKey*)noname, _Val1);
        flk((CServerAlarmEventBlockedTimePeriod*)((nint)noname + 16), _Val2);
        return noname;
    }

    internal unsafe static ATL.dk* eul(ATL.dk* noname)
    {
        return noname;
    }

    /// <summary>
    /// Same body as ety; euo, euq and eus repeat etz, eua and eub.
    /// </summary>
    internal unsafe static std.anc* eum(std.anc* noname, uint* _Val1, ATL.dk* _Val2)
    {
        *(int*)noname = *(int*)_Val1;
        fca((ATL.dk*)((nint)noname + 4), _Val2);
        return noname;
    }

    internal unsafe static int* eun(int* noname)
    {
        return noname;
    }

    internal unsafe static std.anf* euo(std.anf* noname, int* _Val1, ATL.dk* _Val2)
    {
        *(int*)noname = *_Val1;
        fca((ATL.dk*)((nint)noname + 4), _Val2);
        return noname;
    }

    internal unsafe static long* eup(long* noname)
    {
        return noname;
    }

    internal unsafe static std.ang* euq(std.ang* noname, long* _Val1, ATL.dk* _Val2)
    {
        *(long*)noname = *_Val1;
        fca((ATL.dk*)((nint)noname + 8), _Val2);
        return noname;
    }

    internal unsafe static ulong* eur(ulong* noname)
    {
        return noname;
    }

    internal unsafe static std.anh* eus(std.anh* noname, ulong* _Val1, ATL.dk* _Val2)
    {
        *(long*)noname = *(long*)_Val1;
        fca((ATL.dk*)((nint)noname + 8), _Val2);
        return noname;
    }

    internal unsafe static ATL.dk* eut(ATL.dk* noname)
    {
        return noname;
    }

    internal unsafe static int* euu(int* noname)
    {
        return noname;
    }

    internal unsafe static long* euv(long* noname)
    {
        return noname;
    }

    internal unsafe static ulong* euw(ulong* noname)
    {
        return noname;
    }

    internal unsafe static DevicePointCompleteKey* eux(DevicePointCompleteKey* noname)
    {
        return noname;
    }

    /// <summary>
    /// Move-constructs a tr1.kd slot: both words are zeroed and then swapped with _Right, so _Right
    /// is left empty and noname holds its object and count-base pointers. dej does the same for
    /// tr1.ml. Passing the same slot as both arguments leaves it zeroed.
    /// </summary>
    internal unsafe static std.tr1.kd* fun(std.tr1.kd* noname, std.tr1.kd* _Right)
    {
        *(int*)noname = 0;
        *(int*)((nint)noname + 4) = 0;
        if (noname != _Right)
        {
            std.tr1._Ref_count_base* rep = (std.tr1._Ref_count_base*)(*(int*)((nint)noname + 4));
            *(int*)((nint)noname + 4) = *(int*)((nint)_Right + 4);
            *(int*)((nint)_Right + 4) = (int)rep;
            CDevicePointCustomAlarm* alarm = (CDevicePointCustomAlarm*)(*(int*)noname);
            *(int*)noname = *(int*)_Right;
            *(int*)_Right = (int)alarm;
        }
        return noname;
    }

    /// <summary>
    /// Swaps both words between two slots with no zeroing, so each ends with the other's contents;
    /// eva is identical for tr1.ml.
    /// </summary>
    internal unsafe static void euz(std.tr1.kd* noname, std.tr1.kd* _Other)
    {
        std.tr1._Ref_count_base* rep = (std.tr1._Ref_count_base*)(*(int*)((nint)noname + 4));
        *(int*)((nint)noname + 4) = *(int*)((nint)_Other + 4);
        *(int*)((nint)_Other + 4) = (int)rep;
        CDevicePointCustomAlarm* alarm = (CDevicePointCustomAlarm*)(*(int*)noname);
        *(int*)noname = *(int*)_Other;
        *(int*)_Other = (int)alarm;
    }

    internal unsafe static std.tr1.ml* dej(std.tr1.ml* noname, std.tr1.ml* _Right)
    {
        *(int*)noname = 0;
        *(int*)((nint)noname + 4) = 0;
        if (noname != _Right)
        {
            std.tr1._Ref_count_base* rep = (std.tr1._Ref_count_base*)(*(int*)((nint)noname + 4));
            *(int*)((nint)noname + 4) = *(int*)((nint)_Right + 4);
            *(int*)((nint)_Right + 4) = (int)rep;
            CDevicePointCustomAlarm* alarm = (CDevicePointCustomAlarm*)(*(int*)noname);
            *(int*)noname = *(int*)_Right;
            *(int*)_Right = (int)alarm;
        }
        return noname;
    }

    internal unsafe static void eva(std.tr1.ml* noname, std.tr1.ml* _Right)
    {
        std.tr1._Ref_count_base* rep = (std.tr1._Ref_count_base*)(*(int*)((nint)noname + 4));
        *(int*)((nint)noname + 4) = *(int*)((nint)_Right + 4);
        *(int*)((nint)_Right + 4) = (int)rep;
        CDevicePointCustomAlarm* alarm = (CDevicePointCustomAlarm*)(*(int*)noname);
        *(int*)noname = *(int*)_Right;
        *(int*)_Right = (int)alarm;
    }

    /// <summary>
    /// Like eva, but does nothing when both arguments are the same slot.
    /// </summary>
    internal unsafe static void evb(std.tr1.ml* noname, std.tr1.ml* _Right)
    {
        if (noname != _Right)
        {
            std.tr1._Ref_count_base* rep = (std.tr1._Ref_count_base*)(*(int*)((nint)noname + 4));
            *(int*)((nint)noname + 4) = *(int*)((nint)_Right + 4);
            *(int*)((nint)_Right + 4) = (int)rep;
            CDevicePointCustomAlarm* alarm = (CDevicePointCustomAlarm*)(*(int*)noname);
            *(int*)noname = *(int*)_Right;
            *(int*)_Right = (int)alarm;
        }
    }

    internal unsafe static std.tr1.kd* evc(std.tr1.kd* noname)
    {
        return noname;
    }

    internal unsafe static std.tr1.kd* evd(std.tr1.kd* noname)
    {
        return noname;
    }

    internal unsafe static std.tr1.ml* eve(std.tr1.ml* noname)
    {
        return noname;
    }

    /// <summary>
    /// Swaps two raw pointers through a temporary; only the 4 bytes at each address change.
    /// </summary>
    internal unsafe static void evf(CDevicePointCustomAlarm** _Left, CDevicePointCustomAlarm** _Right)
    {
        CDevicePointCustomAlarm* ptr = (CDevicePointCustomAlarm*)(*(int*)_Left);
        *(int*)_Left = *(int*)_Right;
        *(int*)_Right = (int)ptr;
    }

    internal unsafe static CDevicePointCustomAlarm** evg(CDevicePointCustomAlarm** noname)
    {
        return noname;
    }

    /// <summary>
    /// The status is the int at offset 8, just after the 8-byte double that holds the date value.
    /// </summary>
    internal unsafe static ATL.COleDateTime.DateTimeStatus evm(ATL.COleDateTime* noname)
    {
        return (ATL.COleDateTime.DateTimeStatus)(*(int*)((nint)noname + 8));
    }

    /// <summary>
    /// Succeeds only when the status word is 0 and VariantTimeToSystemTime, given the double at
    /// offset 0, reports success. Any nonzero status returns false without calling the conversion.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool evn(ATL.COleDateTime* noname, _SYSTEMTIME* sysTime)
    {
        int p;
        if (*(int*)((nint)noname + 8) == 0 && VariantTimeToSystemTime(*(double*)noname, sysTime) != 0)
        {
            p = 1;
        }
        else
        {
            p = 0;
        }
        return (byte)p != 0;
    }

    /// <summary>
    /// Runs fos on the object and then frees its memory only when bit 0 of p is set: p = 1 frees,
    /// while p = 0 or 2 does not. The pointer is returned either way, so after a free it must not
    /// be dereferenced.
    /// </summary>
    internal unsafe static void* evp(ActPackage* noname, uint p)
    {
        fos(noname);
        if ((p & 1) != 0)
        {
            delete((void*)noname);
        }
        return noname;
    }

    /// <summary>
    /// Forwards to evw, which releases a std.of buffer.
    /// </summary>
    internal unsafe static void evq(std.of* noname)
    {
        evw(noname);
    }

    /// <summary>
    /// Makes an empty vector by setting begin, end and capacity end to zero.
    /// </summary>
    internal unsafe static std.ans* evr(std.ans* noname)
    {
        *(int*)noname = 0;
        *((int*)noname + 1) = 0;
        *((int*)noname + 2) = 0;
        return noname;
    }

    /// <summary>
    /// Forwards to ewe for the ActPackage vector.
    /// </summary>
    internal unsafe static void evs(std.ans* noname)
    {
        ewe(noname);
    }

    /// <summary>
    /// Element count is (end − begin) shifted right by 4, since each ActPackage is 16 bytes.
    /// Example: begin 0x2000 and end 0x2030 give 0x30 &gt;&gt; 4 = 3. A zeroed vector gives 0.
    /// </summary>
    internal unsafe static uint evu(std.ans* noname)
    {
        return (uint)(*(int*)((nint)noname + 4) - *(int*)noname >> 4);
    }

    /// <summary>
    /// Element address is begin + _Pos × 16, so _Pos 2 from begin 0x2000 gives 0x2020. The caller
    /// must keep _Pos below the count returned by evu.
    /// </summary>
    internal unsafe static ActPackage* evv(std.ans* h, uint _Pos)
    {
        return (ActPackage*)((int)(_Pos * 16u) + *(int*)h);
    }

    /// <summary>
    /// Releases a vector of 24-byte ActItem elements. When begin is nonzero it calls fbw on the
    /// container, runs ffb on each element from begin up to end and frees the buffer. All three
    /// words are zeroed in every case, so a second call does nothing.
    /// </summary>
    internal unsafe static void evw(std.of* noname)
    {
        if (*(int*)noname != 0)
        {
            fbw((std._Container_base0*)noname);
            ActItem* ptr = (ActItem*)(*(int*)((nint)noname + 4));
            ActItem* ptr2 = (ActItem*)(*(int*)noname);
            // The do-while body assumes at least one element, so an empty range (begin equal to
            // end) is excluded first.
            if (ptr2 != ptr)
            {
                do
                {
                    ffb(ptr2);
                    ptr2 = (ActItem*)((nint)ptr2 + 24);
                }
                while (ptr2 != ptr);
            }
            // The buffer is freed only after every element has gone through ffb.
            delete((void*)(*(int*)noname));
        }
        *(int*)noname = 0;
        *((int*)noname + 1) = 0;
        *((int*)noname + 2) = 0;
    }

    /// <summary>
    /// Sets begin, end and capacity end to zero, giving an empty vector.
    /// </summary>
    internal unsafe static std.anv* evx(std.anv* noname, std.ol* _Al)
    {
        *(int*)noname = 0;
        *((int*)noname + 1) = 0;
        *((int*)noname + 2) = 0;
        return noname;
    }

    internal unsafe static void evy(std.anv* noname)
    {
    }

    [SpecialName]
    internal unsafe static std.ol* evz(std.ol* noname, std.ol* param1)
    {
        return noname;
    }

    /// <summary>
    /// Capacity in elements is (capacity end − begin) &gt;&gt; 4, read from the third word; for
    /// example 0x2000 and 0x2040 give 4.
    /// </summary>
    internal unsafe static uint ewa(std.ans* noname)
    {
        return (uint)(*(int*)((nint)noname + 8) - *(int*)noname >> 4);
    }

    /// <summary>
    /// Runs fos on each 16-byte element in [_First, _Last); an empty range does nothing.
    /// </summary>
    internal unsafe static void ewd(std.ans* noname, ActPackage* _First, ActPackage* _Last)
    {
        for (ActPackage* ptr = _First; ptr != _Last; ptr = (ActPackage*)((nint)ptr + 16))
        {
            fos(ptr);
        }
    }

    /// <summary>
    /// Same release sequence as evw but for 16-byte ActPackage elements, each passed to fos.
    /// </summary>
    internal unsafe static void ewe(std.ans* noname)
    {
        if (*(int*)noname != 0)
        {
            fbw((std._Container_base0*)noname);
            ActPackage* ptr = (ActPackage*)(*(int*)((nint)noname + 4));
            ActPackage* ptr2 = (ActPackage*)(*(int*)noname);
            if (ptr2 != ptr)
            {
                do
                {
                    fos(ptr2);
                    ptr2 = (ActPackage*)((nint)ptr2 + 16);
                }
                while (ptr2 != ptr);
            }
            delete((void*)(*(int*)noname));
        }
        *(int*)noname = 0;
        *((int*)noname + 1) = 0;
        *((int*)noname + 2) = 0;
    }

    /// <summary>
    /// Sets all three words to zero, as evx does.
    /// </summary>
    internal unsafe static std.anw* ewf(std.anw* noname, std.ant* _Al)
    {
        *(int*)noname = 0;
        *((int*)noname + 1) = 0;
        *((int*)noname + 2) = 0;
        return noname;
    }

    internal unsafe static void ewg(std.anw* noname)
    {
    }

    internal unsafe static std.ant* ewh(std.ant* noname)
    {
        return noname;
    }

    [SpecialName]
    internal unsafe static std.ant* ewh(std.ant* noname, std.ant* param1)
    {
        return noname;
    }

    /// <summary>
    /// Frees the buffer at _Ptr with delete.
    /// </summary>
    internal unsafe static void ewi(std.ant* noname, ActPackage* _Ptr, uint param2)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Writes begin into the caller's iterator and returns it; ewk does the same with end.
    /// </summary>
    internal unsafe static std.anx* ewj(std.ans* noname, std.anx* _Pair)
    {
        *(int*)_Pair = *(int*)noname;
        return _Pair;
    }

    internal unsafe static std.anx* ewk(std.ans* noname, std.anx* _Pair)
    {
        *(int*)_Pair = *(int*)((nint)noname + 4);
        return _Pair;
    }

    /// <summary>
    /// The maximum element count, 268435455, is 0xFFFFFFFF divided by the 16-byte element size and
    /// rounded down, so count × 16 still fits in 32 bits. ewq returns the same limit.
    /// </summary>
    internal unsafe static uint ewl(std.ans* noname)
    {
        return 268435455u;
    }

    /// <summary>
    /// Gets room for _Count elements from exa, with the second argument fixed at 0.
    /// </summary>
    internal unsafe static ActPackage* ewo(std.ant* noname, uint _Count)
    {
        return exa(_Count, 0u);
    }

    internal unsafe static uint ewq(std.ant* noname)
    {
        return 268435455u;
    }

    /// <summary>
    /// Builds an iterator from a raw element pointer; only that pointer is stored, and ewt does the
    /// same.
    /// </summary>
    internal unsafe static std.anx* ewr(std.anx* noname, ActPackage* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)noname = (int)_Parg;
        return noname;
    }

    /// <summary>
    /// Iterator inequality by stored address; ewu is the equality test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ews(std.anr* noname, std.anr* _Right)
    {
        return (byte)((*(int*)noname != *(int*)_Right) ? 1u : 0u) != 0;
    }

    internal unsafe static std.anr* ewt(std.anr* noname, ActPackage* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)noname = (int)_Parg;
        return noname;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ewu(std.anr* noname, std.anr* _Right)
    {
        return (byte)((*(int*)noname == *(int*)_Right) ? 1u : 0u) != 0;
    }

    internal unsafe static void ewv(std.anr* noname, std.anr* _First)
    {
    }

    /// <summary>
    /// Copies [_First, _Last) to _Dest one 16-byte element at a time through fph and returns the
    /// address just past the last element written. Example: three elements copied to 0x3000 return
    /// 0x3030, and an empty range returns _Dest. ewz and the tagged overloads use the same loop.
    /// </summary>
    internal unsafe static ActPackage* eww(ActPackage* _First, ActPackage* _Last, ActPackage* _Dest)
    {
        ActPackage* right;
        ActPackage* ptr = _Dest;
        right = _First;
        if (_First != _Last)
        {
            do
            {
                fph(ptr, right);
                ptr = (ActPackage*)((nint)ptr + 16);
                right = (ActPackage*)((nint)right + 16);
            }
            while (right != _Last);
        }
        return ptr;
    }

    /// <summary>
    /// Forwards to exd with the allocator at offset 12, directly after the three vector words, and
    /// a default iterator tag.
    /// </summary>
    internal unsafe static ActPackage* ewx(std.ans* noname, ActPackage* _First, ActPackage* _Last, ActPackage* _Ptr)
    {
        std._Nonscalar_ptr_iterator_tag ptr = new std._Nonscalar_ptr_iterator_tag();
        return exd(_First, _Last, _Ptr, (std.ant*)((nint)noname + 12), ptr);
    }

    /// <summary>
    /// Runs fos over each 16-byte element from _First up to _Last.
    /// </summary>
    internal unsafe static void ewy(ActPackage* _First, ActPackage* _Last, std.ant* _Al)
    {
        for (ActPackage* ptr = _First; ptr != _Last; ptr = (ActPackage*)((nint)ptr + 16))
        {
            fos(ptr);
        }
    }

    internal unsafe static ActPackage* ewz(ActPackage* _First, ActPackage* _Last, ActPackage* _Dest)
    {
        ActPackage* right;
        ActPackage* ptr = _Dest;
        right = _First;
        if (_First != _Last)
        {
            do
            {
                fph(ptr, right);
                ptr = (ActPackage*)((nint)ptr + 16);
                right = (ActPackage*)((nint)right + 16);
            }
            while (right != _Last);
        }
        return ptr;
    }

    /// <summary>
    /// Returns a default tag; the pointer types serve only to select the overload.
    /// </summary>
    internal unsafe static std._Nonscalar_ptr_iterator_tag exb(ActPackage* noname, ActPackage* param1)
    {
        return new std._Nonscalar_ptr_iterator_tag();
    }

    internal unsafe static ActPackage* eww(ActPackage* _First, ActPackage* _Last, ActPackage* _Dest, std._Nonscalar_ptr_iterator_tag param3)
    {
        if (_First != _Last)
        {
            do
            {
                fph(_Dest, _First);
                _Dest = (ActPackage*)((nint)_Dest + 16);
                _First = (ActPackage*)((nint)_First + 16);
            }
            while (_First != _Last);
        }
        return _Dest;
    }

    /// <summary>
    /// Forwards to exd with a default iterator tag.
    /// </summary>
    internal unsafe static ActPackage* exc(ActPackage* _First, ActPackage* _Last, ActPackage* _Dest, std.ant* _Al)
    {
        std._Nonscalar_ptr_iterator_tag ptr = new std._Nonscalar_ptr_iterator_tag();
        return exd(_First, _Last, _Dest, _Al, ptr);
    }

    internal unsafe static void ewy(ActPackage* _First, ActPackage* _Last, std.ant* _Al, std._Nonscalar_ptr_iterator_tag param3)
    {
        if (_First != _Last)
        {
            do
            {
                fos(_First);
                _First = (ActPackage*)((nint)_First + 16);
            }
            while (_First != _Last);
        }
    }

    internal unsafe static ActPackage* ewz(ActPackage* _First, ActPackage* _Last, ActPackage* _Dest, std._Nonscalar_ptr_iterator_tag param3)
    {
        if (_First != _Last)
        {
            do
            {
                fph(_Dest, _First);
                _Dest = (ActPackage*)((nint)_Dest + 16);
                _First = (ActPackage*)((nint)_First + 16);
            }
            while (_First != _Last);
        }
        return _Dest;
    }

    /// <summary>
    /// Destroys one element by calling fos and frees nothing; exg and exi do the same.
    /// </summary>
    internal unsafe static void exe(std.ant* _Alval, ActPackage* _Pdest)
    {
        fos(_Pdest);
    }

    internal unsafe static ActPackage* exf(ActPackage* noname)
    {
        return noname;
    }

    internal unsafe static void exg(std.ant* noname, ActPackage* _Ptr)
    {
        fos(_Ptr);
    }

    /// <summary>
    /// Guarded in-place construction of an ActPackage from _Src through foq. A null _Pdest returns
    /// without writing, and delete runs in finally only if foq throws. exk has the same body.
    /// </summary>
    internal unsafe static void exh(std.ant* _Alval, ActPackage* _Pdest, ActPackage* _Src)
    {
        ActPackage* _F_0 = _Pdest;
        bool done = false;
        try
        {
            if (_Pdest == null)
            {
                done = true;
                return;
            }

            foq(_Pdest, _Src);
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Pdest);
            }
        }
    }

    internal unsafe static void exi(ActPackage* _Ptr)
    {
        fos(_Ptr);
    }

    internal unsafe static ActPackage* exj(ActPackage* noname)
    {
        return noname;
    }

    internal unsafe static void exk(std.ant* noname, ActPackage* _Ptr, ActPackage* _Val)
    {
        ActPackage* _F_0 = _Ptr;
        bool done = false;
        try
        {
            if (_Ptr == null)
            {
                done = true;
                return;
            }

            foq(_Ptr, _Val);
            done = true;
        }
        finally
        {
            if (!done)
            {
                delete((void*)_F_0, (void*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Copies the std.aq range into _Ptr through exq, using the allocator at offset 12 of the
    /// std.of object. The locals keep _First and _Last and pass them on in their original order.
    /// </summary>
    internal unsafe static ActItem* exn(std.of* noname, std.aq _First, std.aq _Last, ActItem* _Ptr)
    {
        std.aq param = _Last;
        std.aq param2 = _First;
        std._Nonscalar_ptr_iterator_tag _N = new std._Nonscalar_ptr_iterator_tag();
        return exq(param2, param, _Ptr, (std.ol*)((nint)noname + 12), _N);
    }

    internal unsafe static ActItem* exo(std.aq _First, std.aq _Last, ActItem* _Dest, std.ol* _Al)
    {
        std._Nonscalar_ptr_iterator_tag ptr = new std._Nonscalar_ptr_iterator_tag();
        return exq(_First, _Last, _Dest, _Al, ptr);
    }

    internal unsafe static std._Nonscalar_ptr_iterator_tag exp(std.aq* noname, ActItem** param1)
    {
        return new std._Nonscalar_ptr_iterator_tag();
    }

    /// <summary>
    /// Dereferences a std.aq by reading its stored 32-bit address as an ActItem pointer.
    /// </summary>
    internal unsafe static ActItem* exr(std.aq* noname)
    {
        return (ActItem*)(*(int*)noname);
    }

    /// <summary>
    /// Steps by 24 bytes, the same ActItem stride that evw uses.
    /// </summary>
    internal unsafe static std.aq* exs(std.aq* noname)
    {
        *(int*)noname += 24;
        return noname;
    }

    /// <summary>
    /// Returns the begin of a std.of as a std.aq, like ewj; dcj returns the end.
    /// </summary>
    internal unsafe static std.aq* dci(std.of* noname, std.aq* _Pair)
    {
        *(int*)_Pair = *(int*)noname;
        return _Pair;
    }

    internal unsafe static std.aq* dcj(std.of* noname, std.aq* _Pair)
    {
        *(int*)_Pair = *(int*)((nint)noname + 4);
        return _Pair;
    }

    /// <summary>
    /// Zeroes both words of the tr1.jn slot and then passes the raw CLinkageGroup pointer to exu;
    /// eyh and eys follow the same sequence with eyi and eyt.
    /// </summary>
    internal unsafe static std.tr1.jn* ext(std.tr1.jn* noname, CLinkageGroup* _Px)
    {
        *(int*)noname = 0;
        *(int*)((nint)noname + 4) = 0;
        exu(noname, _Px);
        return noname;
    }

    /// <summary>
    /// Calls eyb on the slot viewed as tr1.lg, with the pointer cast to CNameObject, and then calls
    /// eyc with a third argument of 0. eyo repeats this with eyp for COpcDevice.
    /// </summary>
    internal unsafe static void eya(std.tr1.jn* noname, CLinkageGroup* _Px, std.tr1._Ref_count_base* _Rx)
    {
        eyb((std.tr1.lg*)noname, (CNameObject*)_Px, _Rx);
        eyc(_Px, _Rx, 0);
    }

    /// <summary>
    /// Zeroes both words of the slot and returns it.
    /// </summary>
    internal unsafe static std.tr1.lg* eyf(std.tr1.lg* noname)
    {
        *(int*)noname = 0;
        *(int*)((nint)noname + 4) = 0;
        return noname;
    }

    /// <summary>
    /// Reads only the first word of the slot, as a CNameObject pointer; the word at offset 4 is not
    /// read.
    /// </summary>
    internal unsafe static CNameObject* eyg(std.tr1.jn* noname)
    {
        return (CNameObject*)(*(int*)noname);
    }

    internal unsafe static std.tr1.jn* eyh(std.tr1.jn* noname, COpcDevice* _Px)
    {
        *(int*)noname = 0;
        *(int*)((nint)noname + 4) = 0;
        eyi(noname, _Px);
        return noname;
    }

    internal unsafe static void eyo(std.tr1.jn* noname, COpcDevice* _Px, std.tr1._Ref_count_base* _Rx)
    {
        eyb((std.tr1.lg*)noname, (CNameObject*)_Px, _Rx);
        eyp(_Px, _Rx, 0);
    }

    internal unsafe static std.tr1.jn* eys(std.tr1.jn* noname, CServerAlarmFilter* _Px)
    {
        *(int*)noname = 0;
        *(int*)((nint)noname + 4) = 0;
        eyt(noname, _Px);
        return noname;
    }
}
