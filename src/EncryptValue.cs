/*
 * Keeps an int XORed with a key that is drawn again on every set, so the stored field differs from
 * the real number. For example, 100 with key 7 is stored as 99 and read back as 99^7 = 100.
 */
using System;

public class EncryptValue
{
    private int m_value;
    private int m_EncryptKey;

    public EncryptValue()
    {
    }

    public EncryptValue(int value)
    {
        this.value = value;
    }

    public int value
    {
        get
        {
            return m_value ^ m_EncryptKey;
        }
        set
        {
            // Next(1, 254) yields 1..253, so the key is never 0.
            m_EncryptKey = new System.Random().Next(1, 254);
            m_value = value ^ m_EncryptKey;
        }
    }

    public void change(int changed)
    {
        value = value + changed;
    }
}
