/*
 * Contract for accepting or declining terms, with an event for each. It also answers whether the
 * terms are accepted and whether updates must be shown, and gives the terms and their updates as
 * StringsIds.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Gandalf.Classes;
using Persistence;
using MvvmCross;
using CyveZo.App.Common.Logging;
using Resources;

namespace Gandalf.Terms
{
    public interface ITermsManager
    {
        void AcceptTerms();
        void DeclineTerms();
        event EventHandler TermsAccepted;
        event EventHandler TermsDeclined;
        bool IsTermsAccepted();
        bool MustShowUpdates();
        StringsIds GetTermsAsHtml();
        StringsIds GetTermsUpdatesAsHtml();
    }
}
