/*
 * Keeps license state behind a lazily created shared instance: a validity flag and an unmanaged
 * array of feature codes. AddFeature grows that array by one slot per call, ContainsFeature scans
 * it linearly and Dispose frees it. GetTimeFromInternet clears the stored time, starts three
 * threads running TimeGetProc_1 to TimeGetProc_3, and busy-waits until a time is stored through
 * SetInternetTime or all threads end.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

partial class TComfSiteLicense : IDisposable
{
    static TComfSiteLicense m_Instance;

    /// <summary>
    /// Block of m_numFeatures uint values, null until the first AddFeature.
    /// </summary>
    unsafe uint* m_FeatureArray;
    int m_numFeatures;
    bool m_Valid;
    string m_endDate;
    string m_PcId;
    /// <summary>
    /// Boxed time value; null means none has been obtained.
    /// </summary>
    ValueType m_InternetTime;

    public unsafe TComfSiteLicense()
    {
        m_Valid = false;
        m_numFeatures = 0;
        m_FeatureArray = null;
        m_endDate = null;
        m_PcId = null;
        m_InternetTime = null;
    }


    /// <summary>
    /// Called only from Dispose(true); the pointer and count are left as they are.
    /// </summary>
    unsafe void RemoveFeatures()
    {
        if (m_FeatureArray != null)
            Marshal.FreeHGlobal((IntPtr)m_FeatureArray);
    }

    public unsafe bool ContainsFeature(uint feature)
    {
        uint* aPtr;

        for (int i = 0; i < m_numFeatures; i++)
        {
            aPtr = m_FeatureArray + i;
            if (*aPtr == feature)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsValid()
    {
        return m_Valid;
    }

    public unsafe uint AddFeature(uint feature)
    {
        int i;
        uint* aPtr;

        // With two features this allocates 12 bytes, copies both, writes the new code at index 2,
        // frees the old block and returns 3.
        aPtr = (uint*)Marshal.AllocHGlobal((m_numFeatures + 1) * sizeof(uint));
        for (i = 0; i < m_numFeatures; i++)
            *((uint*)aPtr + i) = *(m_FeatureArray + i);

        *((uint*)aPtr + m_numFeatures) = feature;

        if (m_FeatureArray != null)
            Marshal.FreeHGlobal((IntPtr)m_FeatureArray);

        m_FeatureArray = aPtr;
        m_numFeatures = m_numFeatures + 1;

        return (uint)m_numFeatures;
    }

    public void SetValid(bool flag)
    {
        m_Valid = flag;
    }

    /// <summary>
    /// Created on the first call and reused afterwards.
    /// </summary>
    static public TComfSiteLicense Instance()
    {
        if (m_Instance == null)
        {
            m_Instance = new TComfSiteLicense();
        }

        return m_Instance;
    }

    public ValueType GetTimeFromInternet()
    {
        // Cleared first so a time from an earlier call is not returned.
        SetInternetTime(null);

        Thread thread1 = new Thread(TimeGetProc_1);
        thread1.Start();

        Thread thread2 = new Thread(TimeGetProc_2);
        thread2.Start();

        Thread thread3 = new Thread(TimeGetProc_3);
        thread3.Start();

        // Returns null if every thread ended without storing a time.
        while ((m_InternetTime == null) && (thread1.IsAlive || thread2.IsAlive || thread3.IsAlive))
        {
            ;
        }

        return m_InternetTime;
    }

    void SetInternetTime(ValueType time)
    {
        m_InternetTime = time;
    }

    /// <summary>
    /// With disposing false nothing is freed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            RemoveFeatures();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
