/*
 * Declares a class with no members and no mapping interface; it maps nothing.
 */
using AutoMapper;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.ProjectSiteInvite
{
    public class InviteProjectSiteAccountModelToProjectInvite
    {
    }
}
