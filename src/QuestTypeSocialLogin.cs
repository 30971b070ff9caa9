/*
 * Quest asking the player to connect a social account, offered only while online and not yet
 * connected. Instantiate builds the slot instance from a definition, and a Facebook quest sets its
 * screen to the Facebook connect screen. IsCompleted latches once IsConnectedTo reports a
 * connection.
 */
using UnityEngine;

public class QuestTypeSocialLogin : QuestTypeBase
{
    /// <summary>
    /// The values index m_aStringIDs, so the order must match.
    /// </summary>
    public enum ELogin
    {
        Facebook,
        GameCenter,
        Twitter
    }

    public QuestTypeSocialLogin()
    {
        m_isQuestDef = true;
    }

    public QuestTypeSocialLogin( QuestSettings settings, ELogin login )
        : base( settings )
    {
        m_login = login;
        Settings = settings;
        m_isQuestDef = true;
    }

    public QuestTypeSocialLogin( QuestTypeSocialLogin src, EQuestSlot slot )
        : base( src, slot )
    {
        m_login = src.m_login;
        if ( m_login == ELogin.Facebook )
        {
            m_screen = EScreen.FacebookConnect;
        }
    }

    public override QuestTypeBase Instantiate( EQuestSlot slot )
    {
        return new QuestTypeSocialLogin( this, slot );
    }

    public override bool IsQuestValid()
    {
        if ( base.IsQuestValid() )
        {
            if ( !PTInternet.IsConnected() )
                return false;

            // Offered only while the account is not yet connected.
            if ( !IsConnectedTo( m_login ) )
            {
                return true;
            }
        }

        return false;
    }

    public override string GetFormattedDescription()
    {
        return GameText.Get( m_aStringIDs[(int)m_login] );
    }

    public override string GetFormattedProgress()
    {
        // Always shows the not-connected text, whatever the state.
        return GameText.Get( "STR_QUEST_SOCIALLOGIN_NOTCONNECTED" );
    }

    public override bool IsCompleted()
    {
        if ( !m_isCompleted && IsConnectedTo( m_login ) )
        {
            m_isCompleted = true;
        }

        return m_isCompleted;
    }

    /// <summary>
    /// Only Facebook is actually checked. GameCenter and Twitter return true, so those quests are
    /// never valid and complete on the first check.
    /// </summary>
    public bool IsConnectedTo( ELogin login )
    {
        switch ( login )
        {
            case ELogin.Facebook:
                return PTFacebook.IsLoggedIn();
        }

        return true;
    }

    public ELogin LoginType
    {
        get { return m_login; }
        set { m_login = value; }
    }

    private ELogin m_login;

    private string[] m_aStringIDs =
    {
        "STR_QUEST_SOCIALLOGIN_FB_DESC",
        "STR_QUEST_SOCIALLOGIN_GC_DESC",
        "STR_QUEST_SOCIALLOGIN_TW_DESC"
    };
}
